/*
 * Finishes after a given number of seconds, counting down by Time.deltaTime on each resolver
 * update event.
 */
using UnityEngine;

public class ActorActionDelay: ActorAction
{
    protected float timeRest;
    protected float time;

    public ActorActionDelay(ActorsResolver resolver, float timeSec):
        base(resolver)
    {
        time = timeSec;
    }

    public override void Start()
    {
        base.Start();
        
        timeRest = time;
        
        // A time of zero or less finishes at once without subscribing to updates.
        if (timeRest <= 0.0f)
        {
            Finish();
        }
        else
        {
            _resolver.events.OnUpdate += Handle_Update;
        }
    }

    protected virtual void Handle_Update()
    {
        timeRest -= Time.deltaTime;
        if (timeRest <= 0.0f)
        {
            Finish();
        }
    }

    protected override void Release()
    {
        // Unsubscribe so the countdown stops once the action is released.
        _resolver.events.OnUpdate -= Handle_Update;
        base.Release();
    }
}
