/*
 * Defines satellite actions that attach a temporary effect to an actor: a particle effect at one
 * of its dummies, a configuration modification with an optional effect and sound, a sound alone,
 * or whirlwind animation mode. Each is an ActorAction whose actor property must be set before
 * Start, and whose Release undoes what Start did. IsTheSame and MakeTheSame let other code compare
 * satellites and create fresh copies. None of them is stackable, so Stack does nothing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EffectSatelite : ActorAction, IInfluence, IInfluenceSatelite
{
	protected GameObject _prefab;
	protected DummyMgr.Type _dummy;
	private ActorFX _actorFx;
	protected bool _autoFinish;
	
    /// <summary>
    /// This constructor leaves _autoFinish false, so the satellite does not finish when its effect
    /// ends.
    /// </summary>
    public EffectSatelite(GameObject prefab, DummyMgr.Type dummy):base(null)
    {
        _prefab = prefab;
        _dummy = dummy;
    }
	
	public EffectSatelite(GameObject prefab, DummyMgr.Type dummy, bool autoFinish):base(null)
	{
		_prefab = prefab;
		_dummy = dummy;
		_autoFinish = autoFinish;
	}

	public Actor actor { get; set; }
    public object parent { get; set; }

    /// <summary>
    /// Without a prefab, the satellite finishes at once. With autoFinish, it finishes when the
    /// effect does.
    /// </summary>
    public override void Start()
    {
        base.Start();

        if (null != _prefab)
        {
            _actorFx = new ActorFX(_prefab);
            // The effect is attached to the dummy of the given type on the actor's view.
            _actorFx.Start(actor.GetView().dummies.Get(_dummy).gameObject);

            if (_autoFinish)
            {
                _actorFx.OnFinish += Finish;
            }
        }
        else
        {
            Finish();
        }
    }

    public virtual bool IsTheSame(IInfluence influence)
    {
        EffectSatelite eff = influence as EffectSatelite;

        // Matches on prefab, dummy and parent, with parent compared by reference. actor is not
        // compared.
        return eff != null
               && _prefab == eff._prefab
               && _dummy == eff._dummy
               && parent == eff.parent;
    }

    public virtual IInfluence MakeTheSame()
    {
        // The copy keeps prefab, dummy, autoFinish and parent but not actor, which the caller must
        // set before Start.
        EffectSatelite eff = new EffectSatelite(_prefab, _dummy, _autoFinish);
        eff.parent = parent;
        return eff;
    }

    public bool IsStackable
    {
        get { return false; }
    }

    public void Stack()
    {
    }

	protected override void Release()
	{
		// Unsubscribes first, then stops the effect only if it is still running, and drops the
		// reference.
		if (_actorFx != null)
		{
			if (_autoFinish)
			{
				_actorFx.OnFinish -= Finish;
			}
			
			if (_actorFx.actionState == ActionState.Started)
			{
				_actorFx.Terminate();
			}
			
			_actorFx = null;
		}
		
		base.Release();
	}
}

public class ModificationSatelite : ActorAction, IInfluence, IInfluenceSatelite
{
	private ActorModification modification;
	protected string _soundId;
	protected ActorSFX _actorSFX;
	protected bool _autoFinish;
	protected string _prefabName;
	protected DummyMgr.Type _dummy;
	private ActorFX _actorFx;
	
    public ModificationSatelite(ActorModification modification, string prefabName, DummyMgr.Type dummy, string soundId):base(null)
    {
        this.modification = modification;
		_soundId = soundId;
		_dummy = dummy;
		_prefabName = prefabName;
    }

	public Actor actor { get; set; }

    public override void Start()
    {
        // Adds the modification first, then the optional effect and sound. base.Start runs last.
        actor.GetState().confMgr.AddModification(modification);
		
		//visual effect for CCs
		if (!String.IsNullOrEmpty(_prefabName))
		{
			// The effect prefab is loaded by name. If loading returns null, the modification still
			// applies, just without visuals.
			var prefab = DungeonUtils.LoadFXPrefab(_prefabName);
			if (null != prefab)
			{
				_actorFx = new ActorFX(prefab);

				_actorFx.Start(actor.GetView().dummies.Get(_dummy).gameObject);
			}
		}
		
		// add sound
		if (0 < _soundId.Length)
		{
			_actorSFX = new ActorSFX(_soundId, !_autoFinish);
			_actorSFX.Start();
		}
        base.Start();
    }

    public bool IsTheSame(IInfluence affect)
    {
        ModificationSatelite modAffect = affect as ModificationSatelite;

        // Two modification satellites match only by their modification, not by effect or sound.
        return modAffect != null && modification == modAffect.modification;
    }

    public IInfluence MakeTheSame()
    {
        return new ModificationSatelite(modification, _prefabName, _dummy, _soundId);
    }

    public bool IsStackable
    {
        get { return false; }
    }

    public void Stack()
    {
    }

	protected override void Release()
	{
		// The undo runs only when the action had started, so a satellite released before Start
		// does not remove a modification it never added.
		if (actionState == ActionState.Started)
		{
			actor.GetState().confMgr.RemoveModification(modification);
			
			if (_actorFx != null)
			{
				if (_actorFx.actionState == ActionState.Started)
				{
					_actorFx.Terminate();
				}
				_actorFx = null;
			}
			
			if (_actorSFX != null)
			{
				if (_actorSFX.actionState == ActionState.Started)
				{
					_actorSFX.Terminate();
				}
				_actorSFX = null;
			}
		}
		
		base.Release();
	}
}

public class SFXSatelite : ActorAction, IInfluence, IInfluenceSatelite
{
	protected string _soundId;
	protected ActorSFX _actorSFX;
	protected bool _autoFinish;
	
    public SFXSatelite(string soundId):base(null)
    {
		_soundId = soundId;
		_autoFinish = false;
    }
	
	public SFXSatelite(string soundId, bool autoFinish):base(null)
	{
		_soundId = soundId;
		_autoFinish = autoFinish;
	}

	public Actor actor { get; set; }
    public object parent { get; set; }

    public override void Start()
    {
        // base.Start runs before the sound. An empty sound id finishes the satellite at once, and
        // with autoFinish it finishes when the sound does.
        base.Start();
		
		// add sound
		if (0 < _soundId.Length)
		{
			_actorSFX = new ActorSFX(_soundId, !_autoFinish);
			_actorSFX.Start();
			
			if (_autoFinish)
			{
				_actorSFX.OnFinish += Finish;
			}
		}
		else
		{
			Finish();
		}
    }
	
    public virtual bool IsTheSame(IInfluence influence)
    {
        SFXSatelite sfx = influence as SFXSatelite;

        // Two sound satellites match when their sound ids are equal strings.
        return sfx != null
               && _soundId == sfx._soundId;
    }

    public virtual IInfluence MakeTheSame()
    {
        SFXSatelite sfx = new SFXSatelite(_soundId, _autoFinish);
        sfx.parent = parent;
        return sfx;
    }

    public bool IsStackable
    {
        get { return false; }
    }

    public void Stack()
    {
    }

	protected override void Release()
	{
		if (_actorSFX != null)
		{
			if (_autoFinish)
			{
				_actorSFX.OnFinish -= Finish;
			}
			
			if (_actorSFX.actionState == ActionState.Started)
			{
				_actorSFX.Terminate();
			}
			
			_actorSFX = null;
		}
		base.Release();
	}
}

public class WhirlwindSatelite : ActorAction, IInfluence, IInfluenceSatelite
{
    public WhirlwindSatelite():base(null)
    {
    }

	public Actor actor { get; set; }

    public override void Start()
    {
        base.Start();
        // Switches the move and idle animations to whirlwind, turns off random animations, and
        // calls the autopilot's Attack with null.
        actor.GetState().moveAnimationName = "whirlwind";
        actor.GetState().idleAnimationName = "whirlwind";
        actor.GetState().playRandomAnimation = false;
		actor.GetAutopilot().Attack(null);
    }
	
	protected override void Release()
	{
		// The animation overrides are cleared only for a living actor.
		if (actor.isAlive)
		{
	        actor.GetState().moveAnimationName = String.Empty;
	        actor.GetState().idleAnimationName = String.Empty;
	        actor.GetState().playRandomAnimation = true;
		}
		base.Release();
	}
	
    public IInfluence MakeTheSame()
    {
        return new WhirlwindSatelite();
    }

    public bool IsTheSame(IInfluence influence)
    {
        WhirlwindSatelite satelite = influence as WhirlwindSatelite;

        // Any two whirlwind satellites count as the same.
        return null != satelite;
    }

    public bool IsStackable
    {
        get { return false; }
    }

    public void Stack()
    {
    }
}
