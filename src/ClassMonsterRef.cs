using System.Collections.Generic;
using System.Linq;
using System.Xml;

/// <summary>
/// A monster class: its abilities, ranged attack, extra models and target behaviour.
/// </summary>
public class ClassMonsterRef : ClassRef
{
	/// <summary>
	/// An ability the monster gets on top of its own, with the cast settings it overrides. NaN or
	/// a negative number means "not set".
	/// </summary>
	public class Ability
	{
		public string refId;
		public float hpPart;
		public float cooldown;
		public string animation;
		public float time;
		public int limit;
		public int skipFirstCast;
	}

	public string texture = string.Empty;
	/// <summary>
	/// Spread of the damage in percent.
	/// </summary>
	public int dispersion;
	public string rangeAttackPrefabName;
	public float rangeAttackVelocity;
	/// <summary>
	/// 1 when the projectiles follow their target.
	/// </summary>
	public int prjSelfGuided;
	/// <summary>
	/// Extra models, as XML children named after the dummy with the prefab in p and an optional fx.
	/// </summary>
	public string extraModels;
	/// <summary>
	/// Extra abilities, as XML children named after the ability.
	/// </summary>
	public string extraAbilitiesXml;
	/// <summary>
	/// Spawn, target and movement behaviour, as XML children (instant, lock_in_on_target, prefer,
	/// random, move, move_in_area, break_moving_to_rally_point).
	/// </summary>
	public string behaviour;

	public List<AbilityMonsterRef> abilitiesRef;
	public List<ExtraModelData> extraModelsParsed;
	public List<Ability> extraAbilities;
	public Actor.State.AggroListConf aggroListConf;
	public ChangePositionConf changePositionConf;
	public bool breakMovingToRallyPoint;
	public bool moveInArea;
	public SpawnScenario spawnScenario = SpawnScenario.FALL_DOWN_FROM_SKY;

	public ClassMonsterRef(string id) : base(id)
	{
	}

	public override void OnDeserialized()
	{
		base.OnDeserialized();
		abilitiesRef = (from a in Reference.GetList<AbilityMonsterRef>()
		where a.ownerId == id
		select a).ToList<AbilityMonsterRef>();
		var xmlDocument = new XmlDocument();
		extraModelsParsed = ActorXmlHelper.ExtraModels(MonoUtils.CreateElementFromText(xmlDocument, "extraModels", extraModels));
		var abilitiesElem = MonoUtils.CreateElementFromText(xmlDocument, "extraAbilities", extraAbilitiesXml);
		extraAbilities = abilitiesElem != null ? ActorXmlHelper.GetExtraAbilities(abilitiesElem) : new List<Ability>();
		var behaviourElem = MonoUtils.CreateElementFromText(xmlDocument, "behaviour", behaviour);
		if (behaviourElem != null)
		{
			aggroListConf = ActorXmlHelper.GetAggroListConf(behaviourElem);
			changePositionConf = ActorXmlHelper.GetChangePositionConf(behaviourElem);
			breakMovingToRallyPoint = ActorXmlHelper.BreakMovingToRallyPoint(behaviourElem);
			moveInArea = ActorXmlHelper.MoveInArea(behaviourElem);
			spawnScenario = ActorXmlHelper.GetSpawnScenario(behaviourElem);
		}
	}
}
