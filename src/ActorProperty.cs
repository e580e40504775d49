/// <summary>
/// Properties of an actor's configuration. The value is the slot in ActorConf's table of 40, so the
/// order follows ActorConf and the immunity flags stay contiguous from IMMUNE_FOR_REVIVE to
/// IMMUNE_FOR_SLEEP.
/// </summary>
public enum ActorProperty
{
	MAXHP,
	SHIELD_MAX_HP,
	DISPERSION,
	DISPERSION_OFF_HAND,
	OFF_HAND_POWER,
	DAMAGE,
	DAMAGE_OFF_HAND,
	DEFENCE,
	MAGIC_DAMAGE,
	MAGIC_DAMAGE_OFF_HAND,
	MAGIC_DEFENCE,
	FIRERATE,
	HITRATE,
	DODGERATE,
	XPRATE,
	SOFTRATE,
	COOLDOWN_REDUCTION,
	CRITRATE,
	CRITRATECOEF,
	BLOCKRATE,
	AGGRO,
	SPEED,
	ATTACKRATE,
	CASTRATE,
	VAMPIRISM,
	DAMAGE_REFLECTION,
	DAMAGE_REDUCTION,
	AMPLIFY_DAMAGE,
	THORNS,
	SLOW,
	IMMUNE_FOR_REVIVE,
	IMMUNE_FOR_TAUNT,
	IMMUNE_FOR_STUN,
	IMMUNE_FOR_FEAR,
	IMMUNE_FOR_TURN_TO_EVIL,
	IMMUNE_FOR_DAMAGE,
	IMMUNE_FOR_KNOCKBACK,
	IMMUNE_FOR_KNOCKUP,
	IMMUNE_FOR_CHANGE_HP,
	IMMUNE_FOR_SLEEP,
	/// <summary>
	/// Outside the table; returned where a property has no counterpart.
	/// </summary>
	UNDEFINED,
	/// <summary>
	/// Same slot as MAXHP.
	/// </summary>
	MAX_HP = MAXHP
}
