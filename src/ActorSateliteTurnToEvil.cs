/*
 * Temporarily moves an actor to the other team. Start skips dead actors, actors already off their
 * original team and immune actors. It saves controllability and auto-attack settings. A monster
 * becomes a hero. A hero becomes an uncontrollable monster that auto-attacks every 0.1 s at any
 * range and loses player selection. The switch holds until the actor dies or gains immunity;
 * Release then restores the saved values and raises the turn-back event. An FX plays on the head
 * dummy meanwhile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ActorSateliteTurnToEvil : ActorAction, IInfluence, IInfluenceSatelite
{
    //IInfluenceSatelite
    public object parent { get; set; }

    public float GetRate()
    {
        return 1f;
    }

    private Actor _actor;
    public Actor actor {
        get {
            return _actor;
        }
        set {
            if (actionState >= ActionState.Released)
            {
                return;
            }
            _actor = value;
        }
    }

    private bool _originIsConrollable;
    private float _originAutoAttackCooldown;
    private float _originAutoAttackDistance;
    private bool _isTurned;

    private ActorFX _actorFx;
    
    /// <summary>
    /// Only the death of this influence's own actor ends it.
    /// </summary>
    void Handle_ActorKilled(Actor actor)
    {
        if (_actor == actor)
        {
            Terminate();
        }
    }

	/// <summary>
	/// Checked every frame, so immunity gained later also ends the switch.
	/// </summary>
	void Handle_Update () 
	{
		if(!_actor.isAlive || _actor.GetState().immunity.forTurnToEvil) 
		{
			Terminate();
			return;
		}
	}

    public ActorSateliteTurnToEvil(): base(null)
    {}

    public override void Start()
    {
        base.Start();

        if (!_actor.isAlive)
        {
            Terminate();
            return;
        }

        // A team different from originTeam means the actor is already switched, so a second switch
        // is refused.
        if (_actor.GetState().team != _actor.GetState().originTeam || _actor.GetState().immunity.forTurnToEvil)
		{
            Terminate();
            return;
		}

        this._originIsConrollable = _actor.GetState().isControllable;
        this._originAutoAttackCooldown = _actor.GetState().autoAttackCooldownSec;
        this._originAutoAttackDistance = _actor.GetState().autoAttackDistance;
        // Marks the saved values as valid; Release restores only after a real switch.
        this._isTurned = true;
        
        // Исходно не злой монстр стреляет по своим
        if(_actor.GetState().team == Team.MONSTERS) {
            _actor.GetState().team = Team.HEROES;
        }
        // Исходно не злой герой стреляет по своему, а свой не может быть целью для героев
        else if(_actor.GetState().team == Team.HEROES) {
            _actor.GetState().team = Team.MONSTERS;
            _actor.GetState().isControllable = false;
            _actor.GetState().underControl = false;
            // Cooldown 0.1 s and unlimited distance make the turned hero attack constantly.
            _actor.GetState().autoAttackCooldownSec = 0.1f;
            _actor.GetState().autoAttackDistance = float.PositiveInfinity;

            CombatInputResolver inputResolver = _resolver.ctx.processes.Get<CombatInputResolver>();
            // The hero is deselected so player input no longer drives it.
            if(_actor == inputResolver.selectedActor)
                inputResolver.selectedActor = null;
        }
           
        _resolver.events.OnActorKilled += Handle_ActorKilled;
        _resolver.events.OnUpdate += Handle_Update;
        
        _actorFx = new ActorFX(DungeonUtils.LoadFXPrefab(_resolver.ctx.app.conf.globalEffects.turnToEvilEffectName));
        _actorFx.Start(_actor.GetView().dummies.headDummy.gameObject);
        
        LangUtils.InvokeEvent<Actor>(_resolver.events.OnActorTurnToEvil, _actor);
    }
        
    protected override void Release()
    {
        // Restoring happens only for a living actor whose switch really started; the turn-back
        // event is raised only in that case.
        if (_actor.isAlive && actionState == ActionState.Started && this._isTurned)
        {
            _actor.GetState().team = _actor.GetState().originTeam;
            _actor.GetState().isControllable = this._originIsConrollable;
            _actor.GetState().autoAttackCooldownSec = this._originAutoAttackCooldown;
            _actor.GetState().autoAttackDistance = _originAutoAttackDistance;
            LangUtils.InvokeEvent<Actor>(_resolver.events.OnActorTurnBack, _actor);
        }
        _resolver.events.OnActorKilled -= Handle_ActorKilled;
        _resolver.events.OnUpdate -= Handle_Update;
        
        if (_actorFx != null)
        {
            _actorFx.Terminate();
        }
        
        base.Release();
    }

    public virtual IInfluence MakeTheSame()
    {
        // The copy starts without a parent or an actor.
        return new ActorSateliteTurnToEvil();
    }

    public virtual bool IsTheSame(IInfluence influence)
    {
        ActorSateliteTurnToEvil turnToEvil = influence as ActorSateliteTurnToEvil;
        if (turnToEvil != null)
        {
            return parent == turnToEvil.parent;
        }
        return false;
    }

    public bool IsStackable
    {
        get
        {
            return false;
        }
    }

    public void Stack()
    {}
}
