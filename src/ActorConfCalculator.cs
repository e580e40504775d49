/// <summary>
/// Builds and updates actor stat configurations. A hero's base conf scales linearly with level, and
/// a monster's base conf scales by difficulty percentages from a BattleRef; equipped item bonuses
/// are then added. Modifications are first gathered into a grid indexed by property and then by
/// operator, where NaN marks an empty slot. The grid must be prepared (filled with NaN) before
/// AccumulateValues runs, and CalculateActorProperty reads it one property at a time. Gains above a
/// property's base value can be softened through a configured curve. Item main values are upgraded
/// through rarity coefficients for each upgrade step and tier.
/// </summary>
public static class ActorConfCalculator
{
	/// <summary>
	/// Expresses the property as a percent above its base and maps that percent through a
	/// piecewise-linear curve of (raw percent, limited percent) points that starts at (0,0). The
	/// result is capped at the last point's y. Example: base 100 and value 150 give 50 percent;
	/// with points (40,30),(80,50), ratio (50-40)/(80-40)=0.25 gives 30+0.25*20=35, so the value
	/// becomes 135. The points must be in ascending x and there must be at least one.
	/// </summary>
	private static void LimitPropertyToCurve(ActorProperty property_, ActorConf newConf)
	{
		if (!App.IsInitialized())
		{
			return;
		}
		// The base values are indexed by the property's integer value, and NaN means no base is
		// known, so nothing is limited.
		float baseValue = App.Instance().coreCtx.baseValues[(int)property_];
		if (float.IsNaN(baseValue))
		{
			return;
		}
		float percent = 100f * newConf.propertyByType(property_) / baseValue - 100f;
		// Only gains above the base are limited; values at or below the base stay unchanged.
		if (percent <= 0f)
		{
			return;
		}
		System.Collections.Generic.List<UnityEngine.Vector2> curve = App.Instance().conf.combat.limitedPropertyCurve;
		float previousX = 0f;
		float previousY = 0f;
		for (int i = 0; i < curve.Count; i++)
		{
			if (percent < curve[i].x)
			{
				float ratio = (percent - previousX) / (curve[i].x - previousX);
				float range = curve[i].y - previousY;
				percent = previousY + ratio * range;
				break;
			}
			previousX = curve[i].x;
			previousY = curve[i].y;
		}
		// A percent beyond every x finishes the loop without interpolating and is clamped here to
		// the last y.
		float maxPercent = curve[curve.Count - 1].y;
		if (percent > maxPercent)
		{
			percent = maxPercent;
		}
		// Converts the limited percent back to an absolute value: base plus percent of base.
		newConf.propertyByType(property_, baseValue + percent * baseValue / 100f);
	}

	public static void CalculateActorPropertyLimited(ActorProperty property_, System.Collections.Generic.List<System.Collections.Generic.List<float>> accumulateValues, ActorConf newConf)
	{
		CalculateActorProperty(property_, accumulateValues, newConf, true);
	}

	/// <summary>
	/// An assigned value wins outright and skips the add, the percent and the curve. Otherwise the
	/// absolute add comes before the percent multiply, so a value of 100 with +20 and +10% gives
	/// (100+20)*1.1=132, not 130. When all three slots are NaN the conf is left as it is, but the
	/// curve still runs if limit is set.
	/// </summary>
	public static void CalculateActorProperty(ActorProperty property_, System.Collections.Generic.List<System.Collections.Generic.List<float>> accumulateValues, ActorConf newConf, bool limit)
	{
		System.Collections.Generic.List<float> values = accumulateValues[(int)property_];
		bool noOverride = float.IsNaN(values[(int)ActorOperator.ASSIGN]);
		bool noAdd = float.IsNaN(values[(int)ActorOperator.ABSOLUT]);
		bool noPercent = float.IsNaN(values[(int)ActorOperator.PERCENT]);
		if (!noOverride)
		{
			newConf.propertyByType(property_, values[(int)ActorOperator.ASSIGN]);
		}
		else if (!noAdd || !noPercent)
		{
			float value = newConf.propertyByType(property_);
			if (!noAdd)
			{
				value += values[(int)ActorOperator.ABSOLUT];
			}
			if (!noPercent)
			{
				value *= 1f + values[(int)ActorOperator.PERCENT] / 100f;
			}
			newConf.propertyByType(property_, value);
		}
		if (noOverride && limit)
		{
			LimitPropertyToCurve(property_, newConf);
		}
	}

	/// <summary>
	/// Reads the current cell, which is NaN if nothing has been accumulated yet, lets the
	/// modification fold its value in through Apply, and stores the result back.
	/// </summary>
	public static void AccumulateValue(System.Collections.Generic.List<System.Collections.Generic.List<float>> accumulateValues, ActorModification modification)
	{
		float value = accumulateValues[(int)modification.property_][(int)modification.operator_];
		modification.Apply(modification.value_, ref value);
		accumulateValues[(int)modification.property_][(int)modification.operator_] = value;
	}

	public static void AccumulateValues(System.Collections.Generic.List<System.Collections.Generic.List<float>> accumulateValues, System.Collections.Generic.List<ActorModification> modifications)
	{
		foreach (ActorModification modification in modifications)
		{
			AccumulateValue(accumulateValues, modification);
		}
	}

	/// <summary>
	/// Maps each main-hand property to its off-hand counterpart; any other property gives
	/// UNDEFINED.
	/// </summary>
	public static ActorProperty GetOffHandProperty(ActorProperty property_)
	{
		if (property_ == ActorProperty.DAMAGE)
		{
			return ActorProperty.DAMAGE_OFF_HAND;
		}
		if (property_ == ActorProperty.MAGIC_DAMAGE)
		{
			return ActorProperty.MAGIC_DAMAGE_OFF_HAND;
		}
		if (property_ == ActorProperty.DISPERSION)
		{
			return ActorProperty.DISPERSION_OFF_HAND;
		}
		return ActorProperty.UNDEFINED;
	}

	/// <summary>
	/// Resets only this property's row to NaN, but builds the whole grid when none exists yet.
	/// </summary>
	public static void PrepareAccumulateValues(ActorProperty property, ref System.Collections.Generic.List<System.Collections.Generic.List<float>> accumulateValues)
	{
		if (accumulateValues == null)
		{
			PrepareAccumulateValues(ref accumulateValues);
		}
		else
		{
			System.Collections.Generic.List<float> values = accumulateValues[(int)property];
			for (int i = 0; i < values.Count; i++)
			{
				values[i] = float.NaN;
			}
		}
	}

	/// <summary>
	/// A new grid holds 40 property rows of 3 operator slots, so the property and operator values
	/// used as indices must stay below those counts. An existing grid is reset in place, which
	/// keeps the caller's reference.
	/// </summary>
	public static void PrepareAccumulateValues(ref System.Collections.Generic.List<System.Collections.Generic.List<float>> accumulateValues)
	{
		if (accumulateValues == null)
		{
			int propertyCount = 40;
			int operatorCount = 3;
			accumulateValues = new System.Collections.Generic.List<System.Collections.Generic.List<float>>(propertyCount);
			for (int i = 0; i < propertyCount; i++)
			{
				accumulateValues.Add(new System.Collections.Generic.List<float>(operatorCount));
				for (int j = 0; j < operatorCount; j++)
				{
					accumulateValues[i].Add(float.NaN);
				}
			}
		}
		else
		{
			accumulateValues.ForEach(x =>
			{
				for (int i = 0; i < x.Count; i++)
				{
					x[i] = float.NaN;
				}
			});
		}
	}

	/// <summary>
	/// A class uses its off hand when it has a non-empty off-hand animation name.
	/// </summary>
	public static bool UseOffHand(ClassRef reference)
	{
		return 0 < reference.offHandAnimation.Length;
	}

	/// <summary>
	/// Level 1 gives the base values. For example, baseHP 100 with hpPerLevel 10 at level 5 gives
	/// 140.
	/// </summary>
	public static void InitHeroConfByReference(ClassRef reference, int level, out MutableActorConf conf)
	{
		float maxHp = reference.baseHP + (level - 1) * reference.hpPerLevel;
		float damage = reference.damage + (level - 1) * reference.damagePerLevel;
		InitConfByReference(reference, damage, maxHp, out conf);
	}

	/// <summary>
	/// The difficulty deltas are percentages. Healers use the heal delta, and other classes use the
	/// physical or the magic delta depending on damage type. For example, damage 50 with a delta of
	/// 20 gives 60.
	/// </summary>
	public static void InitMonsterConfByReference(ClassRef reference, BattleRef battleRef, int difficulty, out MutableActorConf conf)
	{
		float deltaDamage = 0f;
		if (reference.healer)
		{
			deltaDamage = battleRef.GetDeltaHealDMG(difficulty);
		}
		else
		{
			deltaDamage = reference.damageType == DamageType.PHYSICAL ? battleRef.GetDeltaDMG(difficulty) : battleRef.GetDeltaMagDMG(difficulty);
		}
		float damage = reference.damage * (1f + deltaDamage / 100f);
		float maxHp = reference.baseHP * (1f + battleRef.GetDeltaHP(difficulty) / 100f);
		InitConfByReference(reference, damage, maxHp, out conf);
	}

	/// <summary>
	/// The damage goes into the physical or the magic slot by damage type, and the other slot is
	/// set to zero. Off-hand damage starts equal to main-hand damage. offHandPower is stored as a
	/// fraction, so 50 becomes 0.5. Class rates are copied, and the remaining fields get neutral
	/// defaults.
	/// </summary>
	public static void InitConfByReference(ClassRef reference, float damage, float maxHp, out MutableActorConf conf)
	{
		conf = new MutableActorConf();
		conf.maxHP = maxHp;
		conf.damage = reference.damageType == DamageType.PHYSICAL ? damage : 0f;
		conf.damageMagic = reference.damageType == DamageType.MAGIC ? damage : 0f;
		conf.damageOffHand = conf.damage;
		conf.damageMagicOffHand = conf.damageMagic;
		conf.dispersion = 0f;
		conf.dispersionOffHand = 0f;
		conf.offHandPower = reference.offHandPower / 100f;
		conf.xpRate = reference.xpRate;
		conf.magicDefence = reference.magicDefence;
		conf.dodgeRate = reference.dodgeRate;
		conf.firerate = reference.fireRate;
		conf.hitRate = reference.hitRate;
		conf.critRate = reference.critRate;
		conf.critRateCoef = reference.critRateCoef;
		conf.blockRate = reference.blockRate;
		conf.defence = reference.defence;
		conf.aggro = reference.aggro;
		conf.speed = reference.speed;
		conf.shieldMaxHP = 0f;
		conf.attackRate = 1f;
		conf.castRate = 1f;
		conf.softRate = 100f;
		conf.cooldownReduction = 0f;
		conf.thorns = 0f;
		conf.damageReflection = 0f;
		conf.damageReduction = 0f;
		conf.amplifyDamage = 0f;
		conf.vampirism = 0f;
		conf.slow = false;
		conf.immuneForChangeHp = false;
		conf.immuneForDamage = false;
		conf.immuneForFear = false;
		conf.immuneForKnockback = false;
		conf.immuneForKnockup = false;
		conf.immuneForRevive = false;
		conf.immuneForStun = false;
		conf.immuneForTaunt = false;
		conf.immuneForTurnToEvil = false;
		conf.immuneForSleep = false;
	}

	/// <summary>
	/// The main property value is added to defence whatever property the item reports; shields also
	/// add their block rate.
	/// </summary>
	public static void InitConfByArmorItem(ArmorItemRef reference, IEquippable item, MutableActorConf conf, CoreContext core)
	{
		ActorProperty property;
		float value;
		item.GetMainProperty(out property, out value, core);
		conf.defence = conf.defence + value;
		ShieldItemRef shield = reference as ShieldItemRef;
		if (shield != null)
		{
			conf.blockRate = conf.blockRate + shield.blockRate;
		}
	}

	/// <summary>
	/// An artefact's damage counts for both hands, but only when its main property is physical or
	/// magic damage.
	/// </summary>
	public static void InitConfByHandArtefactItem(IEquippable item, MutableActorConf conf, CoreContext core)
	{
		ActorProperty property;
		float value;
		item.GetMainProperty(out property, out value, core);
		conf.damage = conf.damage + (property == ActorProperty.DAMAGE ? value : 0f);
		conf.damageMagic = conf.damageMagic + (property == ActorProperty.MAGIC_DAMAGE ? value : 0f);
		conf.damageOffHand = conf.damageOffHand + (property == ActorProperty.DAMAGE ? value : 0f);
		conf.damageMagicOffHand = conf.damageMagicOffHand + (property == ActorProperty.MAGIC_DAMAGE ? value : 0f);
	}

	/// <summary>
	/// Items in the main-hand and both-hands slots change the main-hand stats, and items in the
	/// off-hand slot change the off-hand stats. Dispersion is converted from percent to a fraction
	/// and averaged with the current value, so 0 and 20 give (0+0.2)/2=0.1, and later items weigh
	/// more.
	/// </summary>
	public static void InitConfByWeaponItem(WeaponItemRef reference, IEquippable item, MutableActorConf conf, CoreContext core)
	{
		ActorProperty property;
		float value;
		item.GetMainProperty(out property, out value, core);
		if (item.slot == ItemSlot.MAIN_HAND || item.slot == ItemSlot.BOTH_HANDS)
		{
			conf.damage = conf.damage + (property == ActorProperty.DAMAGE ? value : 0f);
			conf.damageMagic = conf.damageMagic + (property == ActorProperty.MAGIC_DAMAGE ? value : 0f);
			conf.dispersion = (conf.dispersion + reference.dispersion / 100f) / 2f;
		}
		if (item.slot == ItemSlot.OFF_HAND)
		{
			conf.damageOffHand = conf.damageOffHand + (property == ActorProperty.DAMAGE ? value : 0f);
			conf.damageMagicOffHand = conf.damageMagicOffHand + (property == ActorProperty.MAGIC_DAMAGE ? value : 0f);
			conf.dispersionOffHand = (conf.dispersionOffHand + reference.dispersion / 100f) / 2f;
		}
	}

	/// <summary>
	/// Artefacts are tested first, so an item ref matching several of these types takes the
	/// artefact path; other item types leave the conf unchanged.
	/// </summary>
	public static void InitConfByItem(IEquippable item, MutableActorConf conf, CoreContext core)
	{
		ItemRef itemRef = item.GetItemRef();
		if (itemRef is HandArtefactItemRef)
		{
			InitConfByHandArtefactItem(item, conf, core);
		}
		else if (itemRef is WeaponItemRef)
		{
			InitConfByWeaponItem(itemRef as WeaponItemRef, item, conf, core);
		}
		else if (itemRef is ArmorItemRef)
		{
			InitConfByArmorItem(itemRef as ArmorItemRef, item, conf, core);
		}
	}

	public static void GetUpgradedMainPropertyValue(ItemRef itemRef, int upgrade, out ActorProperty property_, out float value_, CoreContext core)
	{
		itemRef.GetMainProperty(out property_, out value_);
		GetUpgradedMainPropertyValue(itemRef, upgrade, ref value_, false, core);
	}

	/// <summary>
	/// Takes the property from the reference but starts from base_, and uses the runic
	/// coefficients, whose tier is the player's unlocked item level.
	/// </summary>
	public static void GetUpgradedMainPropertyValue(ItemRef itemRef, int upgrade, float base_, out ActorProperty property_, out float value_, CoreContext core)
	{
		itemRef.GetMainProperty(out property_, out value_);
		value_ = base_;
		GetUpgradedMainPropertyValue(itemRef, upgrade, ref value_, true, core);
	}

	/// <summary>
	/// A NaN value is returned untouched. Each step i from 0 to upgrade-1 feeds the previous result
	/// into the next, so an upgrade of 0 or less leaves the value as it is.
	/// </summary>
	public static void GetUpgradedMainPropertyValue(ItemRef itemRef, int upgrade, ref float value_, bool runic, CoreContext core)
	{
		if (float.IsNaN(value_))
		{
			return;
		}
		for (int i = 0; i < upgrade; i++)
		{
			value_ = GetUpgradedMainValue(itemRef, value_, core, i, runic);
		}
	}

	public static void GetUpgradedMainPropertyValue(Item item, out ActorProperty property_, out float value_, CoreContext core)
	{
		GetUpgradedMainPropertyValue(item.GetReference(), (int)item.upgrade, out property_, out value_, core);
	}

	public static bool DoesUpgradeAddEffect(Item item)
	{
		return false;
	}

	/// <summary>
	/// Each step multiplies by the coefficient for that step and rarity, divides by the tier
	/// coefficient for the same rarity, and rounds up. For example, 10*1.25/1.0=12.5 becomes 13.
	/// </summary>
	private static float GetUpgradedMainValue(ItemRef itemRef, float startValue, CoreContext core, int upgrade, bool runic)
	{
		int rarity = (int)itemRef.rarity;
		int tier = runic ? core.app.uiCtx.itemUnlockedLevel : itemRef.level;
		float[] upgradeCoefs = runic ? Reference.cache.upgradeRefs[upgrade].KRunicRarities : Reference.cache.upgradeRefs[upgrade].KRarities;
		float[] tierCoefs = runic ? Reference.cache.tierRefs[tier].KRunicRarities : Reference.cache.tierRefs[tier].KRarities;
		return UnityEngine.Mathf.CeilToInt(startValue * upgradeCoefs[rarity] / tierCoefs[rarity]);
	}

	/// <summary>
	/// Steps count from startUpgrade inclusive, so upgrade 5 with start 3 gives 3 steps. Each of
	/// the first three values grows by steps times its own increment and is rounded up in place.
	/// </summary>
	private static void UpgradeEffectValues(float[] listValues, ItemEffectRef itemEffectRef, int upgrade, int startUpgrade)
	{
		int steps = upgrade - startUpgrade + 1;
		if (0 < steps)
		{
			listValues[0] = UnityEngine.Mathf.CeilToInt(listValues[0] + steps * itemEffectRef.upgrV1);
			listValues[1] = UnityEngine.Mathf.CeilToInt(listValues[1] + steps * itemEffectRef.upgrV2);
			listValues[2] = UnityEngine.Mathf.CeilToInt(listValues[2] + steps * itemEffectRef.upgrV3);
		}
	}

	/// <summary>
	/// Null input gives null. Items with a self effect have the values array grown in place before
	/// the profile is made from it.
	/// </summary>
	public static ActorItemEffectProfile GetUpgradedItemEffectProfile(float[] values, ItemEffectRef itemEffectRef, int upgrade, bool itemHasSelfEffect)
	{
		if (values == null || itemEffectRef == null)
		{
			return null;
		}
		if (itemHasSelfEffect)
		{
			UpgradeEffectValues(values, itemEffectRef, upgrade, ItemUpgradeRef.NUMBER_UPGRADE_WITH_EFFECT);
		}
		return ActorItemEffectProfile.CreateInstance(itemEffectRef, values);
	}

	/// <summary>
	/// Returns the damage for the class's damage type, plus off-hand damage scaled by offHandPower
	/// when the class uses its off hand: 100 + 40*0.5 = 120.
	/// </summary>
	public static float GetHeroStateDamage(ClassRef reference, ActorConf conf)
	{
		float damage = 0f;
		if (reference.damageType == DamageType.MAGIC)
		{
			damage = conf.damageMagic;
			if (UseOffHand(reference))
			{
				damage += conf.damageMagicOffHand * conf.offHandPower;
			}
		}
		else
		{
			damage = conf.damage;
			if (UseOffHand(reference))
			{
				damage += conf.damageOffHand * conf.offHandPower;
			}
		}
		return damage;
	}
}
