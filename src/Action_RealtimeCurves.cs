using UnityEngine;

/// <summary>
/// Plays a curve animation on real time (so it runs while Time.timeScale is 0), sped up by
/// UIAnimationCurves.timeScale: forwards from the start (direction 1) or backwards from the end
/// (-1). It finishes at the other end; terminated, it jumps there.
/// </summary>
public class Action_RealtimeCurves : Action_CompleteOnTerminate
{
    private UIAnimationCurves _curves;
    private int _direction;
    private float _startTime;
    private float _length;

    public Action_RealtimeCurves(UIAnimationCurves curves) : this(curves, 1)
    {
    }

    public Action_RealtimeCurves(UIAnimationCurves curves, int direction)
    {
        _curves = curves;
        _direction = direction;
    }

    public override void Start()
    {
        base.Start();
        _length = _curves.CalculateAnimationTime();
        _startTime = Time.realtimeSinceStartup;
        _curves.Sample(_direction < 0 ? _length : 0f);
        UnityApplication.Instance().OnUpdate += Handle_Update;
    }

    private void Handle_Update()
    {
        float time = (Time.realtimeSinceStartup - _startTime) * UIAnimationCurves.timeScale;
        if (time >= _length)
        {
            Complete();
            Finish();
            return;
        }

        _curves.Sample(_direction < 0 ? _length - time : time);
    }

    protected override void Complete()
    {
        _curves.Sample(_direction < 0 ? 0f : _curves.CalculateAnimationTime());
    }

    protected override void Release()
    {
        if (actionState == ActionState.Started)
            UnityApplication.Instance().OnUpdate -= Handle_Update;
        base.Release();
    }
}
