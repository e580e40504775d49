/*
 * Delay used under fear that plays the actor's fear idle animation and turns it by a random -90 to
 * 90 amount every 0.5–0.7 s until the delay runs out. The countdown itself happens in the base
 * Handle_Update. Because the first turn comes after at least 0.5 s, a delay of 0.1–0.5 s, as
 * ActorActionStunFear passes, often ends before any turn.
 */
using System;
using UnityEngine;


public class ActorActionTurnAroundUnderFear : ActorActionDelay  
{
    private Actor _actor;
    float _restToTurn;

    public ActorActionTurnAroundUnderFear(ActorsResolver resolver, Actor actor, float delay) : base (resolver, delay)
    {
        _actor = actor;
    }

    public override void Start()
    {
        base.Start();
    
        if (!_actor.isAlive)
        {
            Terminate();
            return;
        }

        _restToTurn = UnityEngine.Random.Range(0.5f, 0.7f);
        _actor.GetView().PlayAnimation(_resolver.IdleAnimationName(_actor, true));
    }

    protected override void Handle_Update()
    {
        if (!_actor.isAlive)
        {
            Terminate();
            return;
        }

        _restToTurn -= Time.deltaTime;
        // After each turn a new random interval is drawn, so the turns are irregular.
        if (_restToTurn < 0)
        {
            _restToTurn = UnityEngine.Random.Range(0.5f, 0.7f);
            float f = UnityEngine.Random.Range(-90f, 90f);
            _actor.GetView().RotateAround(f);
        }
        base.Handle_Update();
    }    
}
