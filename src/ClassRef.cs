using System.Collections.Generic;
using System.Xml;

using Zenmetor.Localization;

/// <summary>
/// A character class of the reference tables, hero or monster: its base stats, attacks, model,
/// sounds and animations.
/// </summary>
public class ClassRef : ReferenceItem
{
	public string nameId;
	public string modelPrefabName;
	public float scale = 1f;
	public float selectionSize = 1f;
	public float agentSize;
	public HealthBar.Type healthBar;

	public DamageType damageType;
	public ActorTargets targets;
	public bool healer;
	public float baseHP;
	public float hpPerLevel;
	public float damage;
	public float damagePerLevel;
	public float defence;
	public float magicDefence;
	public float dodgeRate;
	public float fireRate;
	public float hitRate;
	public float critRate;
	public float critRateCoef;
	public float blockRate;
	public float aggro;
	public float speed;
	public float xpRate;
	/// <summary>
	/// Off-hand damage in percent of the main hand's.
	/// </summary>
	public float offHandPower;

	public string attackId1 = string.Empty;
	public string attackId2 = string.Empty;
	public float attackDistance;
	public float autoAttackCooldown;
	public float autoAttackDistance;

	public string mainHandAnimation = string.Empty;
	public string critAnimation = string.Empty;
	public string offHandAnimation = string.Empty;
	public string offHandCritAnimation = string.Empty;

	public string attackSoundId;
	public string hitSoundId;
	public string tapSoundId;
	public string orderSoundId;

	/// <summary>
	/// Effects kept on the character, as XML children named after the dummy with the effect in fx.
	/// </summary>
	public string FXs;
	/// <summary>
	/// Immunities, as XML children named after the immunity type.
	/// </summary>
	public string immune;

	public List<ExtraModelData> FXsParsed;
	public ActorImmunity.Conf immunity;

	public ClassRef(string id) : base(id)
	{
	}

	public string name
	{
		get { return Strings.GetString(nameId); }
		private set {}
	}

	public override void OnDeserialized()
	{
		base.OnDeserialized();
		var xmlDocument = new XmlDocument();
		var fxsElem = MonoUtils.CreateElementFromText(xmlDocument, "FXs", FXs);
		FXsParsed = fxsElem != null ? ActorXmlHelper.FXs(fxsElem) : new List<ExtraModelData>();
		immunity = ActorXmlHelper.GetActorImmunity(MonoUtils.CreateElementFromText(xmlDocument, "immune", immune));
	}
}
