/*
 * Timed waits driven by UnityApplication updates. ActionDelaySec finishes on the first update at
 * which Time.time has moved on by at least its seconds. ActionDelay converts milliseconds to
 * seconds. ActionDelayRealtimeSec measures with realtimeSinceStartup instead.
 */
using UnityEngine;

public class ActionDelaySec : GameAction
{
    protected float startTime;
    protected float time;

    public ActionDelaySec(float timeSec)
    {
        this.time = timeSec;
    }

    public override void Start()
    {
        base.Start();
        UnityApplication.Instance().OnUpdate += OnUpdate;
        this.startTime = Time.time;
    }

    protected virtual void OnUpdate()
    {
        if (Time.time - startTime >= time)
        {
            Finish();
        }
    }

    protected override void Release()
    {
        // Unhooks only while Started, matching the subscription made in Start.
        if (actionState == ActionState.Started)
        {
            UnityApplication.Instance().OnUpdate -= OnUpdate;
        }
        base.Release();
    }
}

public class ActionDelay : ActionDelaySec
{
    /// <summary>
    /// Example: 1500 ms becomes 1.5 s.
    /// </summary>
    public ActionDelay( float timeMs ) : base(timeMs / 1000f) { }
}

public class ActionDelayRealtimeSec : ActionDelaySec
{
    public ActionDelayRealtimeSec( float sec ) : base(sec){ }
    
    public override void Start()
    {
        base.Start();
        // Replaces the Time.time stamp set by base.Start, so OnUpdate compares real time with real
        // time.
        this.startTime = Time.realtimeSinceStartup;
        
    }
    
    protected override void OnUpdate()
    {
        if (Time.realtimeSinceStartup - startTime >= time)
        {
            Finish();
        }
    } 
}
