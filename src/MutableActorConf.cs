/*
 * A writable variant of ActorConf in which each typed setter is overridden to store its value
 * through propertyByType, while the getters stay inherited. Float properties store the given
 * number unchanged. Boolean properties store 1 for true and 0 for false, which the inherited
 * getters read back through their greater-than-zero test. ActorImmunity needs this type for its
 * initial flag writes, and ActorConfMgr uses it for the shared table that calculations are written
 * into.
 */
using LitJson;

public class MutableActorConf : ActorConf
{
    /// <summary>
    /// Inherits the 40-slot table with every slot set to UNDEF_VALUE.
    /// </summary>
    public MutableActorConf() : base() { }
	
	/// <summary>
	/// Only the set accessor is overridden, so reading dispersion still runs ActorConf's getter.
	/// </summary>
	public override float dispersion { set{ propertyByType(ActorProperty.DISPERSION, value); } }
    public override float dispersionOffHand { set{ propertyByType(ActorProperty.DISPERSION_OFF_HAND, value); } }
    public override float offHandPower { set{ propertyByType(ActorProperty.OFF_HAND_POWER, value); } }
   	/// <summary>
   	/// There is no range check here; any float, including a negative one, is stored as given.
   	/// </summary>
   	public override float maxHP { set{ propertyByType(ActorProperty.MAXHP, value); } }
   	public override float shieldMaxHP { set{ propertyByType(ActorProperty.SHIELD_MAX_HP, value); } }
    public override float damage { set{propertyByType(ActorProperty.DAMAGE, value); } }
    public override float damageOffHand { set{ propertyByType(ActorProperty.DAMAGE_OFF_HAND, value);} }
    public override float defence { set{ propertyByType(ActorProperty.DEFENCE, value);} }
    public override float damageMagic { set{ propertyByType(ActorProperty.MAGIC_DAMAGE, value);} }
    public override float damageMagicOffHand { set{ propertyByType(ActorProperty.MAGIC_DAMAGE_OFF_HAND, value); } }
    public override float magicDefence { set{ propertyByType(ActorProperty.MAGIC_DEFENCE, value);} }
    public override float firerate { set{  propertyByType(ActorProperty.FIRERATE, value); } }
    public override float hitRate { set{ propertyByType(ActorProperty.HITRATE, value);} }
    public override float dodgeRate { set{ propertyByType(ActorProperty.DODGERATE, value);} }
    public override float xpRate { set{ propertyByType(ActorProperty.XPRATE, value);} }
    public override float softRate { set{ propertyByType(ActorProperty.SOFTRATE, value);} }
    public override float cooldownReduction { set{ propertyByType(ActorProperty.COOLDOWN_REDUCTION, value);} }
    public override float critRate { set{ propertyByType(ActorProperty.CRITRATE, value);} }
    public override float critRateCoef { set{ propertyByType(ActorProperty.CRITRATECOEF, value);} }
    public override float blockRate { set{ propertyByType(ActorProperty.BLOCKRATE, value);} }
    public override float aggro { set{ propertyByType(ActorProperty.AGGRO, value);} }
    public override float speed{ set{ propertyByType(ActorProperty.SPEED, value);} }
    public override float attackRate { set{ propertyByType(ActorProperty.ATTACKRATE, value);} }
    public override float castRate { set{ propertyByType(ActorProperty.CASTRATE, value);} }
    public override float vampirism { set{ propertyByType(ActorProperty.VAMPIRISM, value);} }
	public override float damageReflection { set{ propertyByType(ActorProperty.DAMAGE_REFLECTION, value);} }
	public override float damageReduction { set{propertyByType(ActorProperty.DAMAGE_REDUCTION, value);} }
	public override float amplifyDamage { set{propertyByType(ActorProperty.AMPLIFY_DAMAGE, value);} }
	public override float thorns { set{propertyByType(ActorProperty.THORNS, value);} }
	/// <summary>
	/// Storing 0 for false differs from the unset UNDEF_VALUE, though both read as false.
	/// </summary>
	public override bool slow { set{propertyByType(ActorProperty.SLOW, value ? 1.0f : 0.0f);} }
	
	/// <summary>
	/// The ActorImmunity constructor writes immunity flags this way, seeding the conf it receives
	/// before any modification applies.
	/// </summary>
	public override bool immuneForRevive { set { propertyByType(ActorProperty.IMMUNE_FOR_REVIVE, value ? 1.0f : 0.0f); } }
   	public override bool immuneForTaunt { set { propertyByType(ActorProperty.IMMUNE_FOR_TAUNT, value ? 1.0f : 0.0f); } }
   	public override bool immuneForStun { set { propertyByType(ActorProperty.IMMUNE_FOR_STUN, value ? 1.0f : 0.0f); } }
   	public override bool immuneForFear { set { propertyByType(ActorProperty.IMMUNE_FOR_FEAR, value ? 1.0f : 0.0f); } }
   	public override bool immuneForTurnToEvil { set { propertyByType(ActorProperty.IMMUNE_FOR_TURN_TO_EVIL, value ? 1.0f : 0.0f); } }
   	public override bool immuneForDamage { set { propertyByType(ActorProperty.IMMUNE_FOR_DAMAGE, value ? 1.0f : 0.0f); } }
   	public override bool immuneForKnockback { set { propertyByType(ActorProperty.IMMUNE_FOR_KNOCKBACK, value ? 1.0f : 0.0f); } }
   	public override bool immuneForKnockup { set { propertyByType(ActorProperty.IMMUNE_FOR_KNOCKUP, value ? 1.0f : 0.0f); } }
   	public override bool immuneForChangeHp { set { propertyByType(ActorProperty.IMMUNE_FOR_CHANGE_HP, value ? 1.0f : 0.0f); } }
   	/// <summary>
   	/// IMMUNE_FOR_SLEEP is the upper bound of the range that ActorImmunity builds modifications
   	/// for.
   	/// </summary>
   	public override bool immuneForSleep { set { propertyByType(ActorProperty.IMMUNE_FOR_SLEEP, value ? 1.0f : 0.0f); } }
}
