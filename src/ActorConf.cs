/*
 * Stores an actor's numeric stats as a fixed table of 40 property/value pairs indexed by the
 * ActorProperty value, with every slot starting at UNDEF_VALUE. Typed virtual properties read
 * slots through propertyByType. Their setters do nothing here, so only a subclass that overrides
 * them can write through them, while the two-argument propertyByType writes directly. Boolean
 * flags are stored as floats and read as true only when above zero. CopyTo duplicates the whole
 * table into another instance using fresh Pair objects.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

[Serializable]
public class ActorConf
{
    /// <summary>
    /// One table slot; property records which enum value the slot belongs to, matching its index in
    /// the list.
    /// </summary>
    [Serializable]
	public class Pair
   	{
       	public ActorProperty property; 
   		public float value_; 
   	}
	
	/// <summary>
	/// Slot i holds the value for (ActorProperty)i, and every reader and writer relies on this
	/// index alignment and on the list holding 40 entries.
	/// </summary>
	protected List<Pair> _properties;
	
	public ActorConf() 
	{ 
        // Any ActorProperty whose int value is 40 or more has no slot and makes propertyByType
        // throw ArgumentOutOfRangeException.
        int properties_size = 40;
	    _properties = new List<Pair>(properties_size); 
        for(int i = 0; i < properties_size; i++) 
        { 
            _properties.Add(new Pair{property = (ActorProperty) i, value_ = UNDEF_VALUE}); 
   		} 
   	}
   	
   	/// <summary>
   	/// Sentinel for an unset value; because it is negative, an unset flag property reads as false.
   	/// </summary>
   	public static float UNDEF_VALUE = -1000000.0f;
   	
   	/// <summary>
   	/// The empty setters discard writes on a plain ActorConf; MutableActorConf overrides them to
   	/// store the value.
   	/// </summary>
   	public virtual float maxHP { get { return propertyByType(ActorProperty.MAXHP); } set {} }
   	public virtual float shieldMaxHP { get { return propertyByType(ActorProperty.SHIELD_MAX_HP); } set {} }
    public virtual float dispersion { get{ return propertyByType(ActorProperty.DISPERSION); } set{} }
    public virtual float dispersionOffHand { get{ return propertyByType(ActorProperty.DISPERSION_OFF_HAND); } set{} }
    public virtual float offHandPower { get{ return propertyByType(ActorProperty.OFF_HAND_POWER); } set{} }
    public virtual float damage { get{ return propertyByType(ActorProperty.DAMAGE); } set{} }
    public virtual float damageOffHand { get{ return propertyByType(ActorProperty.DAMAGE_OFF_HAND); } set{} }
    public virtual float defence { get{ return propertyByType(ActorProperty.DEFENCE); } set{} }
    public virtual float damageMagic { get{ return propertyByType(ActorProperty.MAGIC_DAMAGE); } set{} }
    public virtual float damageMagicOffHand { get{ return propertyByType(ActorProperty.MAGIC_DAMAGE_OFF_HAND); } set{} }
    public virtual float magicDefence { get{ return propertyByType(ActorProperty.MAGIC_DEFENCE); } set{} }
    public virtual float firerate { get{ return propertyByType(ActorProperty.FIRERATE); } set{} }
    public virtual float hitRate { get{ return propertyByType(ActorProperty.HITRATE); } set{} }
    public virtual float dodgeRate { get{ return propertyByType(ActorProperty.DODGERATE); } set{} }
    public virtual float xpRate { get{ return propertyByType(ActorProperty.XPRATE); } set{} }
    public virtual float softRate { get{ return propertyByType(ActorProperty.SOFTRATE); } set{} }
    public virtual float cooldownReduction { get{ return propertyByType(ActorProperty.COOLDOWN_REDUCTION); } set{} }
    public virtual float critRate { get{ return propertyByType(ActorProperty.CRITRATE); } set{} }
    public virtual float critRateCoef { get{ return propertyByType(ActorProperty.CRITRATECOEF); } set{} }
    public virtual float blockRate { get{ return propertyByType(ActorProperty.BLOCKRATE); } set{} }
    public virtual float aggro { get{ return propertyByType(ActorProperty.AGGRO); } set{} }
    public virtual float speed{ get{ return propertyByType(ActorProperty.SPEED); } set{} }
    public virtual float attackRate { get{ return propertyByType(ActorProperty.ATTACKRATE); } set{} }
    public virtual float castRate { get{ return propertyByType(ActorProperty.CASTRATE); } set{} }
    public virtual float vampirism { get{ return propertyByType(ActorProperty.VAMPIRISM); } set{} }
	public virtual float damageReflection { get{ return propertyByType(ActorProperty.DAMAGE_REFLECTION); } set{} }
	public virtual float damageReduction { get{ return propertyByType(ActorProperty.DAMAGE_REDUCTION); } set{} }
	public virtual float amplifyDamage { get{ return propertyByType(ActorProperty.AMPLIFY_DAMAGE); } set{} }
	public virtual float thorns { get{ return propertyByType(ActorProperty.THORNS); } set{} }
	/// <summary>
	/// Flags compare against zero, so a stored 1 reads true while 0 and UNDEF_VALUE read false.
	/// </summary>
	public virtual bool slow { get{ return propertyByType(ActorProperty.SLOW) > 0.0f; } set{} }
    
    public virtual bool immuneForRevive { get { return propertyByType(ActorProperty.IMMUNE_FOR_REVIVE) > 0.0f; } set {} }
   	public virtual bool immuneForTaunt { get { return propertyByType(ActorProperty.IMMUNE_FOR_TAUNT) > 0.0f; } set {} }
   	public virtual bool immuneForStun { get { return propertyByType(ActorProperty.IMMUNE_FOR_STUN) > 0.0f; } set {} }
   	public virtual bool immuneForFear { get { return propertyByType(ActorProperty.IMMUNE_FOR_FEAR) > 0.0f; } set {} }
   	public virtual bool immuneForTurnToEvil { get { return propertyByType(ActorProperty.IMMUNE_FOR_TURN_TO_EVIL) > 0.0f; } set {} }
   	public virtual bool immuneForDamage { get { return propertyByType(ActorProperty.IMMUNE_FOR_DAMAGE) > 0.0f; } set {} }
   	public virtual bool immuneForKnockback { get { return propertyByType(ActorProperty.IMMUNE_FOR_KNOCKBACK) > 0.0f; } set {} }
   	public virtual bool immuneForKnockup { get { return propertyByType(ActorProperty.IMMUNE_FOR_KNOCKUP) > 0.0f; } set {} }
   	public virtual bool immuneForChangeHp { get { return propertyByType(ActorProperty.IMMUNE_FOR_CHANGE_HP) > 0.0f; } set {} }
   	public virtual bool immuneForSleep { get { return propertyByType(ActorProperty.IMMUNE_FOR_SLEEP) > 0.0f; } set {} }
	
	/// <summary>
	/// Reads a slot by casting the enum to its index, with no range check beyond the list's own.
	/// </summary>
	public float propertyByType(ActorProperty property_)
	{
		return _properties[(int)property_].value_; 
	}
	
	/// <summary>
	/// Writes a slot directly and bypasses the typed setters, so it also works on a plain
	/// ActorConf.
	/// </summary>
	public void propertyByType(ActorProperty property_, float value_)
	{
		_properties[(int)property_].value_ = value_; 
	}
	
	/// <summary>
	/// Overwrites every slot of other with a new Pair, so the two tables never share Pair objects
	/// and later writes to one don't reach the other. Copying onto itself does nothing, and other
	/// must hold at least as many slots as this table.
	/// </summary>
	public void CopyTo(ActorConf other)
	{
		if(this != other)
		{
			for(int i = 0; i < _properties.Count; i++)
			{  
				other._properties[i] = new Pair{property = _properties[i].property, value_ = _properties[i].value_}; 
			}
		}
	}
}
