/*
 * ActionSignal finishes only when FireSignal is called. ActionWait1Frame records the frame it
 * starts on and finishes on the first update of a later frame.
 */
using UnityEngine;

public class ActionSignal : GameAction
{

    public ActionSignal()
    {
    }

    public void FireSignal()
    {
        Finish();
    }
}
public class ActionWait1Frame : GameAction
{
    int startFrame;
    public ActionWait1Frame()
    {
    }

    public override void Start()
    {
        base.Start();
        UnityApplication.Instance().OnUpdate += OnUpdate;
        startFrame = Time.frameCount;

    }

    void OnUpdate()
    {
        if (startFrame != Time.frameCount)
        {
            Finish();
        }
    }

    protected override void Release()
    {
        UnityApplication.Instance().OnUpdate -= OnUpdate;
    }
}
