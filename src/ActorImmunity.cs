/*
 * Exposes an actor's immunity flags as booleans that are read from the actor state's conf and
 * written as immediate modifications through its confMgr. The constructor seeds the given mutable
 * conf from a Conf of flags. It then builds, once per process, a static list of ASSIGN-to-1
 * modifications, one for each property from IMMUNE_FOR_REVIVE to IMMUNE_FOR_SLEEP. Setting a flag
 * true adds and commits the matching modification, and setting it false removes and commits it.
 */
using System.Collections.Generic;

public class ActorImmunity
{
	/// <summary>
	/// A plain set of flags that only seeds the initial conf; later changes to it have no effect.
	/// </summary>
	public class Conf
    {
	    public bool forFear;
	    public bool forStun;
	    public bool forTurnToEvil;
	    public bool forKnockBack;
	    public bool forTaunt;
	    public bool forDamage;
	    public bool forRevive;
	    public bool forKnockUp;  
	    public bool forChangeHp; 
	    public bool forSleep;     
    }
    
	private Actor.State _state;
    /// <summary>
    /// Shared by every instance, so all actors add and remove the same modification objects; the
    /// manager's Contains check makes repeated sets of the same value harmless.
    /// </summary>
    private static List<ActorModification> _modifications;
    /// <summary>
    /// The list is indexed by property minus this bound, which requires the immunity properties to
    /// be consecutive enum values in this range.
    /// </summary>
    private static int minImmunityProperty = (int)ActorProperty.IMMUNE_FOR_REVIVE;
    private static int maxImmunityProperty = (int)ActorProperty.IMMUNE_FOR_SLEEP;
	
	public ActorImmunity(Actor.State state, MutableActorConf conf, Conf immunityConf)
	{
        _state = state;
        
		// Goes through the MutableActorConf setters, which store 1 or 0 in each slot.
		conf.immuneForFear = immunityConf.forFear;
		conf.immuneForKnockback = immunityConf.forKnockBack;
		conf.immuneForRevive = immunityConf.forRevive;
		conf.immuneForStun = immunityConf.forStun;
		conf.immuneForTaunt = immunityConf.forTaunt;
		conf.immuneForTurnToEvil = immunityConf.forTurnToEvil;
		conf.immuneForKnockup = immunityConf.forKnockUp;
		conf.immuneForDamage = immunityConf.forDamage;
		conf.immuneForChangeHp = immunityConf.forChangeHp;
		conf.immuneForSleep = immunityConf.forSleep;
        
        InitModifications();
	}
    
    public bool forSleep
    {
        get
        {
            return _state.conf.immuneForSleep;
        }
        
        set
        {
            SetValue(ActorProperty.IMMUNE_FOR_SLEEP, value);
        }
    }
    
    public bool forFear
    {
        get
        {
            return _state.conf.immuneForFear;
        }
        
        set
        {
            SetValue(ActorProperty.IMMUNE_FOR_FEAR, value);
        }
    }
    
    public bool forStun
    {
        get
        {
            return _state.conf.immuneForStun;
        }
        
        set
        {
            SetValue(ActorProperty.IMMUNE_FOR_STUN, value);
        }
    }
    
    public bool forTurnToEvil
    {
        get
        {
            return _state.conf.immuneForTurnToEvil;
        }
        
        set
        {
            SetValue(ActorProperty.IMMUNE_FOR_TURN_TO_EVIL, value);
        }
    }
    
    public bool forKnockBack
    {
        get
        {
            return _state.conf.immuneForKnockback;
        }
        
        set
        {
            SetValue(ActorProperty.IMMUNE_FOR_KNOCKBACK, value);
        }
    }
    
    public bool forTaunt
    {
        get
        {
            return _state.conf.immuneForTaunt;
        }
        
        set
        {
            SetValue(ActorProperty.IMMUNE_FOR_TAUNT, value);
        }
    }
    
    public bool forDamage
    {
        get
        {
            return _state.conf.immuneForDamage;
        }
        
        set
        {
            SetValue(ActorProperty.IMMUNE_FOR_DAMAGE, value);
        }
    }
    
   	public bool forChangeHp { 
        get { return _state.conf.immuneForChangeHp; }
        set { SetValue(ActorProperty.IMMUNE_FOR_CHANGE_HP, value);}
    }
    
    public bool forRevive
    {
        get
        {
            return _state.conf.immuneForRevive;
        }
        
        set
        {
            SetValue(ActorProperty.IMMUNE_FOR_REVIVE, value);
        }
    }
    
    public bool forKnockUp
    {
        get
        {
            return _state.conf.immuneForKnockup;
        }
        
        set
        {
            SetValue(ActorProperty.IMMUNE_FOR_KNOCKUP, value);
        }
    }
    
    /// <summary>
    /// For example, with IMMUNE_FOR_REVIVE as the lower bound, setting forRevive uses index 0.
    /// Removing only drops the modification, so the flag then reads whatever the base conf and
    /// other modifications yield.
    /// </summary>
    private void SetValue(ActorProperty property_, bool value_)
    {
        if(value_)
        {
            _state.confMgr.AddAndCommitModification(_modifications[(int)property_ - minImmunityProperty]);
        }
        else
        {
            _state.confMgr.RemoveAndCommitModification(_modifications[(int)property_ - minImmunityProperty]);
        }
    }
    
    /// <summary>
    /// Runs only while the list is null, so the first constructed instance creates it.
    /// </summary>
    private static void InitModifications()
    {
        if(null == _modifications)
        {
            _modifications = new List<ActorModification>();
            for(int i = minImmunityProperty; i <= maxImmunityProperty; i++)
            {
                _modifications.Add(new ActorModification((ActorProperty)i, ActorOperator.ASSIGN, 1));
            }
        }
    }
}
