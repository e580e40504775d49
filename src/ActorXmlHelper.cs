/*
 * Turns actor definition XML into runtime configuration objects for targeting, immunities, extra
 * models and effects, default items, abilities, movement, spawning and loot. Flag settings are
 * read from the mere presence of a child element, and percentages in a "v" attribute become
 * fractions by dividing by 100. GetAggroListConf stores per-definition probabilities, which
 * CreateInstanceAggroList later rolls once per actor instance. GetExtraAbilities keeps NaN or
 * negative markers for attributes it does not find. OverrideAbilityAutoCast checks those markers
 * to decide which profile fields to overwrite. GetLootConf fills a loot configuration in a fixed
 * order from three private helpers, two rarity weight sets and a currency list.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using Zenmetor.RuntimeDataProtection;
using Zenmetor.Localization;
using static Actor.State;

public static class ActorXmlHelper {
  /// <summary>
  /// Converts a percentage to a fraction, so v="25" gives 0.25. A missing element gives 0, and the
  /// result feeds the lock-in roll in CreateInstanceAggroList.
  /// </summary>
  public static float LockInOnTargetProbability(XmlNode data)
  {
    var node = data.SelectSingleNode("lock_in_on_target");
    if (null == node)
      return 0.0f;
    return XmlHelper.FloatAttribute(node, "v") / 100f;
  }

  /// <summary>
  /// Only the element's existence matters, and any attributes on it are ignored.
  /// </summary>
  public static bool RandomTarget(XmlNode data)
  {
    var node = data.SelectSingleNode("random");
    return null != node;
  }

  /// <summary>
  /// Returns null rather than an empty dictionary when there is no prefer element. Each child's
  /// element name is the key, and a repeated name overwrites the earlier entry. For example, an
  /// archer child with v="40" maps to 0.4.
  /// </summary>
  public static Dictionary<string, float> PreferTargets(XmlNode data)
  {
    var node = data.SelectSingleNode("prefer");
    if (null == node)
      return null;
    var rv = new Dictionary<string, float>();
    foreach (XmlNode child in node.ChildNodes)
      rv[child.Name] = XmlHelper.FloatAttribute(child, "v") / 100f;
    return rv;
  }

  /// <summary>
  /// The enum is parsed from the element itself, and GetActorImmunity calls this once per child.
  /// </summary>
  public static ActorImmuneType ImmuneType(XmlNode data)
  {
    return XmlHelper.EnumAttribute<ActorImmuneType>(data);
  }

  public static List<ExtraModelData> ExtraModels(XmlNode data)
  {
    // A null node yields an empty list, unlike PreferTargets, which returns null.
    if (null != data) {
      var models = new List<ExtraModelData>(data.ChildNodes.Count);
      foreach (XmlElement child in data.ChildNodes) {
        string fx = XmlHelper.StringOrEmptyAttribute(child, "fx");
        VFXRef fxRef = null;
        // The VFX lookup is skipped for an empty fx attribute, so the model carries a null effect
        // reference.
        if (0 < fx.Length)
          fxRef = Reference.Find<VFXRef>(fx);
        models.Add(new ExtraModelData(XmlHelper.StringAttribute(child, "p"),
                                      XmlHelper.EnumAttribute<DummyMgr.Type>(child), fxRef));
      }
      return models;
    }
    return new List<ExtraModelData>();
  }

  /// <summary>
  /// Stores the fx attribute in the first constructor argument, where ExtraModels passes "p", and
  /// passes a null VFX reference. There is no null check here, unlike ExtraModels.
  /// </summary>
  public static List<ExtraModelData> FXs(XmlNode data)
  {
    var models = new List<ExtraModelData>(data.ChildNodes.Count);
    foreach (XmlElement child in data.ChildNodes) {
      models.Add(new ExtraModelData(XmlHelper.StringAttribute(child, "fx"),
                                    XmlHelper.EnumAttribute<DummyMgr.Type>(child), null));
    }
    return models;
  }

  public static List<Item> DefaultItems(XmlNode data)
  {
    var items = new List<Item>(data.ChildNodes.Count);
    foreach (XmlElement child in data.ChildNodes) {
      // The same id feeds both fields, so id="sword" yields refId "sword" and item id
      // "default_sword".
      items.Add(new Item {
          refId = XmlHelper.StringAttribute(child, "id"),
          slot = XmlHelper.EnumAttribute<ItemSlot>(child),
          id = "default_" + XmlHelper.StringAttribute(child, "id")
      });
    }
    return items;
  }

  public static SpawnScenario GetSpawnScenario(XmlElement data)
  {
    // An instant child selects INSTANT, and its absence means FALL_DOWN_FROM_SKY.
    return data.SelectSingleNode("instant") != null ?
        SpawnScenario.INSTANT : SpawnScenario.FALL_DOWN_FROM_SKY;
  }

  public static bool MoveInArea(XmlNode data)
  {
    var node = data.SelectSingleNode("move_in_area");
    return null != node;
  }

  public static bool BreakMovingToRallyPoint(XmlNode data)
  {
    var node = data.SelectSingleNode("break_moving_to_rally_point");
    return null != node;
  }

  public static ChangePositionConf GetChangePositionConf(XmlNode data)
  {
    var node = data.SelectSingleNode("move");
    if (null == node)
      return null;
    // The rate is a percentage turned into a fraction, while the period is taken as written.
    var self = new ChangePositionConf {
        rate = XmlHelper.FloatAttribute(node, "v") / 100f,
        period = XmlHelper.FloatAttribute(node, "period")
    };
    var hpPart = XmlHelper.IntOrNegativeAttribute(node, "hp_part");
    // Only a positive hp_part is applied, so hp_part="30" sets 0.3, while zero or less keeps the
    // Conf default.
    if (0 < hpPart)
      self.hpPart = hpPart / 100f;
    var type = XmlHelper.StringOrEmptyAttribute(node, "type");
    // The approach type is parsed only when the attribute is non-empty, otherwise the default
    // stays.
    if (0 < type.Length)
      self.type = LangUtils.StringToEnum<ActorApproachProfile.Type>(type);
    return self;
  }

  public static ActorImmunity.Conf GetActorImmunity(XmlNode immune)
  {
    // A null node returns a Conf with no flags set by this method. Immune types not listed in the
    // switch are ignored, and repeated types just set the same flag again.
    var rv = new ActorImmunity.Conf();
    if (null != immune) {
      foreach (XmlElement child in immune.ChildNodes) {
        var type = ImmuneType(child);
        switch (type) {
          case ActorImmuneType.STUN:
            rv.forStun = true;
            break;
          case ActorImmuneType.FEAR:
            rv.forFear = true;
            break;
          case ActorImmuneType.TURN_TO_EVIL:
            rv.forTurnToEvil = true;
            break;
          case ActorImmuneType.KNOCKBACK:
            rv.forKnockBack = true;
            break;
          case ActorImmuneType.TAUNT:
            rv.forTaunt = true;
            break;
          case ActorImmuneType.REVIVE:
            rv.forRevive = true;
            break;
          case ActorImmuneType.SLEEP:
            rv.forSleep = true;
            break;
        }
      }
    }
    return rv;
  }

  public static Actor.State.AggroListConf CreateInstanceAggroList(Actor.State.AggroListConf origin)
  {
    if (null == origin)
      return null;
    // The definition's probability is rolled once per instance. Each preferred target is then
    // rolled independently, so prefer {archer:0.4, mage:1.0} can produce [mage] or [archer, mage].
    var lookInOnTarget = RandomUtils.RaffleOff(origin.lookInOnTargetProbability);
    List<string> preferTargets = new List<string>();
    if (null != origin.preferTargetsConf)
      foreach (var target in origin.preferTargetsConf)
        if (RandomUtils.RaffleOff(target.Value))
          preferTargets.Add(target.Key);
    // Returns null when nothing was won and randomTarget is off, so an instance gets no aggro
    // config at all. An empty preference list is stored as null.
    if (lookInOnTarget || 0 < preferTargets.Count || origin.randomTarget) {
      return new Actor.State.AggroListConf {
          lookInOnTarget = lookInOnTarget, preferTargets = 0 < preferTargets.Count ? preferTargets : null,
          randomTarget = origin.randomTarget
      };
    }
    return null;
  }

  public static Actor.State.AggroListConf GetAggroListConf(XmlNode data)
  {
    // A null node gives null, which CreateInstanceAggroList also passes through as null.
    if (null == data)
      return null;
    return new Actor.State.AggroListConf {
        lookInOnTargetProbability = LockInOnTargetProbability(data),
        preferTargetsConf = PreferTargets(data),
        randomTarget = RandomTarget(data)
    };
  }

  public static List<ClassMonsterRef.Ability> GetExtraAbilities(XmlNode data)
  {
    var rv = new List<ClassMonsterRef.Ability>();
    foreach (XmlElement child in data.ChildNodes) {
      // The ability reference is the element name. Missing float attributes stay NaN and missing
      // ints become negative so OverrideAbilityAutoCast can tell them apart from real values.
      var ability = new ClassMonsterRef.Ability {
          refId = child.Name,
          hpPart = XmlHelper.FloatOrNanAttribute(child, "hp_part"),
          cooldown = XmlHelper.FloatOrNanAttribute(child, "cooldown"),
          animation = XmlHelper.StringOrEmptyAttribute(child, "animation"),
          time =  XmlHelper.FloatOrNanAttribute(child, "time")
      };
      ability.limit = XmlHelper.IntOrNegativeAttribute(child, "limit");
      ability.skipFirstCast = XmlHelper.IntOrNegativeAttribute(child, "skip_first_cast");
      rv.Add(ability);
    }
    return rv;
  }

  private static void AddItemsToLoot(BattleRef.LootConf lootConf, BattleRef reference)
  {
    // Nothing is added when the id list is empty or its first id is empty.
    if (0 < reference.lootIds.Count && 0 < reference.lootIds[0].Length) {
      List<IItemRef> items = new List<IItemRef>();
      foreach (var lootId in reference.lootIds) {
        var item = Reference.FindIItemRef(lootId);
        if (null != item)
          items.Add(item);
      }
      // Unresolved ids are dropped, and the items field is left untouched if none resolve.
      if (0 < items.Count)
        lootConf.items = items;
    }
  }

  private static void AddTypesToLoot(BattleRef.LootConf lootConf, XmlNode lootNode)
  {
    if (null != lootNode) {
      XmlNode typesNode = lootNode.SelectSingleNode("types");
      if (null != typesNode && 0 < typesNode.ChildNodes.Count) {
        lootConf.itemTypes = new List<ItemTypeRef>(typesNode.ChildNodes.Count);
        foreach (XmlNode child in typesNode.ChildNodes) {
          // Child element names are prefixed to form the lookup key, so a sword child looks up
          // "itemType_sword". Unknown types are skipped.
          ItemTypeRef itemType = Reference.Find<ItemTypeRef>("itemType_" + child.Name);
          if (null != itemType)
            lootConf.itemTypes.Add(itemType);
        }
      }
    }
  }

  private static void AddTableToLoot(BattleRef.LootConf lootConf, XmlNode lootNode)
  {
    if (null != lootNode) {
      var tableNode = lootNode.SelectSingleNode("loot_table");
      if (null != tableNode)
        lootConf.lootTable = Reference.cache.GetLootTableById(XmlHelper.StringAttribute(tableNode, "id"));
    }
  }

  public static BattleRef.LootConf GetLootConf(BattleRef reference, XmlNode lootNode, XmlElement currenciesLootXml)
  {
    var lootConf = new BattleRef.LootConf();

    AddTypesToLoot(lootConf, lootNode);
    AddItemsToLoot(lootConf, reference);
    AddTableToLoot(lootConf, lootNode);
    // The five rarity weights are passed to RandomUtils.Normalize. The currency rarity weights
    // below are handled the same way.
    List<float> weights = new List<float>(5);
    weights.Add(reference.r_1_p);
    weights.Add(reference.r_2_p);
    weights.Add(reference.r_3_p);
    weights.Add(reference.r_4_p);
    weights.Add(reference.r_5_p);
    lootConf.rarities = RandomUtils.Normalize(weights);

    weights = new List<float>(5);
    weights.Add(reference.c_r_1_p);
    weights.Add(reference.c_r_2_p);
    weights.Add(reference.c_r_3_p);
    weights.Add(reference.c_r_4_p);
    weights.Add(reference.c_r_5_p);
    lootConf.currencyRarities = RandomUtils.Normalize(weights);

    lootConf.minLevel = reference.minLevel;
    lootConf.maxLevel = reference.maxLevel;
    // Currency loot reuses the upgrade-cost parser.
    lootConf.lootCurrencies = GetUpgradeCost(currenciesLootXml, int.MaxValue);

    return lootConf;
  }

  public static void OverrideAbilityAutoCast(ActorAbilityProfile profile,
      ClassMonsterRef.Ability ability)
  {
    // Each field is overridden only when the ability carries a real value, and NaN or negative
    // markers keep the profile's own setting.
    if (!float.IsNaN(ability.hpPart))
      profile.hpPart = ability.hpPart / 100f;
    if (0 <= ability.skipFirstCast)
      profile.skipFirstCast =  0 != ability.skipFirstCast;
    if(0 < ability.limit)
      profile.castLimit = ability.limit;
    if (!float.IsNaN(ability.cooldown))
      profile.cooldownSec = ability.cooldown;
    // A new animation profile is built from the existing one plus the ability's animation name and
    // time.
    profile.animProfile = new ActorAnimationProfile(profile.animProfile,
        new ActorAnimationProfile(ability.animation, ability.time));
  }

  public static List<PlayerData.Currency> GetUpgradeCost(XmlElement data, int maxAmount)
  {
    var rv = new List<PlayerData.Currency>();
    if (null != data) {
      foreach (XmlElement child in data.ChildNodes) {
        // Child names map to "currency_" keys, so a gold child with c="50" yields the resolved
        // currency's id with amount 50. Unresolved currencies are skipped.
        BaseCurrencyRef curencyRef = Reference.Get<BaseCurrencyRef>("currency_" + child.Name);
        if (null != curencyRef) {
          int amount = XmlHelper.IntAttribute(child, "c");
          // Zero or negative amounts are skipped.
          if ( 0 < amount) {
            rv.Add(new PlayerData.Currency {
                amount = amount, 
                refId = curencyRef.id
            });
          }
        }
      }
    }
    return rv;
  }
}
