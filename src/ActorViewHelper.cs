/// <summary>
/// Prepares what an actor's view needs. It collects extra models from equipped items, moving
/// two-handed weapon models to two-handed attachment points, and loads model prefabs from a hero or
/// monster folder with a fallback to the common folder. It builds default equipment from a hero's
/// level-1 pack. It also warms the object cache with ability, attack, effect, health bar and actor
/// prefabs, using amount copies for monsters and one copy for heroes.
/// </summary>
public static class ActorViewHelper
{
	public static System.Collections.Generic.List<ExtraModelData> GetExtraModels(System.Collections.Generic.List<IEquippable> items)
	{
		System.Collections.Generic.List<ExtraModelData> list = new System.Collections.Generic.List<ExtraModelData>();
		items.ForEach(i => AddExtraModels(i.GetItemRef(), i.slot, list));
		return list;
	}

	/// <summary>
	/// A two-handed weapon adds models only when it sits in the main-hand or off-hand slot. Models
	/// on the main-hand dummy move to the two-handed dummy for that slot, models on the off-hand
	/// dummy are dropped, and all others are kept.
	/// </summary>
	private static void AddTwoHandWeaponItemExtraModels(TwoHandWeaponItemRef reference, ItemSlot slot, System.Collections.Generic.List<ExtraModelData> list)
	{
		if (slot != ItemSlot.MAIN_HAND && slot != ItemSlot.OFF_HAND)
		{
			return;
		}
		foreach (ExtraModelData model in reference.extraModelsParsed)
		{
			if (model.dummyType == DummyMgr.Type.MAIN_HAND)
			{
				DummyMgr.Type dummyType = slot == ItemSlot.MAIN_HAND ? DummyMgr.Type.MAIN_HAND_TWO_HANDED : DummyMgr.Type.OFF_HAND_TWO_HANDED;
				list.Add(new ExtraModelData(model.prefabName, dummyType, model.vfxRef));
			}
			else if (model.dummyType != DummyMgr.Type.OFF_HAND)
			{
				list.Add(model);
			}
		}
	}

	private static void AddExtraModels(ItemRef reference, ItemSlot slot, System.Collections.Generic.List<ExtraModelData> list)
	{
		if (reference is TwoHandWeaponItemRef)
		{
			AddTwoHandWeaponItemExtraModels(reference as TwoHandWeaponItemRef, slot, list);
		}
		else
		{
			foreach (ExtraModelData model in reference.extraModelsParsed)
			{
				list.Add(model);
			}
		}
	}

	/// <summary>
	/// An empty path returns null without loading anything; when the hero or monster folder has no
	/// such prefab, the common folder is tried.
	/// </summary>
	public static UnityEngine.GameObject GetModelPrefab(string path, bool forMonster)
	{
		UnityEngine.GameObject prefab = null;
		if (0 < path.Length)
		{
			prefab = AssetBundlesUtils.LoadPrefab((forMonster ? App.dungeonMonstersItemsPath : App.dungeonHeroesItemsPath) + path);
			if (prefab == null)
			{
				prefab = AssetBundlesUtils.LoadPrefab(App.dungeonCommonItemsPath + path);
			}
		}
		return prefab;
	}

	/// <summary>
	/// Looks up the hero's level-1 pack; with no pack, only the currently equipped items are
	/// returned.
	/// </summary>
	public static System.Collections.Generic.List<IEquippable> GetItemsWithDefaults(string ownerId, CoreContext core)
	{
		HeroPackRef heroPack = Reference.GetList<HeroPackRef>().Find(h => h.heroRef == ownerId && h.level == 1);
		System.Collections.Generic.Dictionary<ItemSlot, IEquippable> equipped = core.EquipedItems(ownerId);
		if (heroPack != null)
		{
			return GetDefaultItemsForPack(heroPack, equipped, core);
		}
		return new System.Collections.Generic.List<IEquippable>(equipped.Values);
	}

	/// <summary>
	/// The given dictionary is filled in place, so pack items share it with, and can overwrite, the
	/// caller's equipped items. Packs other than COMMON and VGP get their items scaled to the
	/// unlocked item level. EquipItem chooses the slot, and items left in INVENTORY are not added.
	/// </summary>
	public static System.Collections.Generic.List<IEquippable> GetDefaultItemsForPack(HeroPackRef heroPack, System.Collections.Generic.Dictionary<ItemSlot, IEquippable> itemsPutOn, CoreContext core)
	{
		System.Collections.Generic.Dictionary<ItemSlot, IEquippable> items = itemsPutOn ?? new System.Collections.Generic.Dictionary<ItemSlot, IEquippable>();
		foreach (ItemRef itemRef in heroPack.itemRefs)
		{
			ItemRef scaledRef = heroPack.rarity != HeroPackRef.PackRarity.COMMON && heroPack.rarity != HeroPackRef.PackRarity.VGP
				? core.GetScaledItemRef(itemRef, core.app.uiCtx.itemUnlockedLevel)
				: itemRef;
			Item item = new Item { id = scaledRef.id, refId = scaledRef.id, slot = ItemSlot.INVENTORY };
			ItemStateCalculator.EquipItem(Reference.Get<ClassHeroRef>(heroPack.heroRef), item, items, false);
			if (item.slot != ItemSlot.INVENTORY)
			{
				items[item.slot] = item;
			}
		}
		return new System.Collections.Generic.List<IEquippable>(items.Values);
	}

	/// <summary>
	/// Extra abilities are looked up by ref id as monster abilities; any that are not found are
	/// skipped by the null check in PrecacheAbilityFXs.
	/// </summary>
	public static void PrecacheFXs(ClassMonsterRef monsterRef, System.Collections.Generic.List<ExtraModelData> extraModels, int amount)
	{
		monsterRef.abilitiesRef.ForEach(a => PrecacheAbilityFXs(a, amount));
		monsterRef.extraAbilities.ForEach(a => PrecacheAbilityFXs(AbilityMonsterRef.Find(a.refId, true), amount));
		PrecacheAttackFXs(monsterRef, amount);
		PrecacheFXs(monsterRef.FXsParsed, amount);
		PrecacheFXs(extraModels, amount);
		PrecacheHealthBar(monsterRef, amount);
	}

	public static void PrecacheFXs(ClassHeroRef heroRef, System.Collections.Generic.List<ExtraModelData> extraModels, System.Collections.Generic.List<string> abilities)
	{
		abilities.ForEach(a => PrecacheAbilityFXs(Reference.Find<AbilityRef>(a), 1));
		PrecacheAttackFXs(heroRef, 1);
		PrecacheFXs(heroRef.FXsParsed, 1);
		PrecacheFXs(extraModels, 1);
		PrecacheHealthBar(heroRef, 1);
	}

	private static void PrecacheHealthBar(ClassRef reference, int amount)
	{
		GameObjectCache.PrecacheGameObject(AssetBundlesUtils.LoadPrefab(App.dungeonPath + HealthBar.PrefabNameByType(reference.healthBar)), amount);
	}

	private static void PrecacheAbilityFXs(AbilityRef abilityRef, int amount)
	{
		if (abilityRef != null)
		{
			PrecacheFXs(abilityRef.effects, amount);
		}
	}

	private static void PrecacheFXs(System.Collections.Generic.List<ExtraModelData> FXs, int amount)
	{
		if (FXs != null)
		{
			FXs.ForEach(e => GameObjectCache.PrecacheGameObject(DungeonUtils.LoadFXPrefab(e.vfxRef), amount));
		}
	}

	public static void PrecacheFXs(System.Collections.Generic.List<string> effects, int amount)
	{
		if (effects != null)
		{
			effects.ForEach(e => GameObjectCache.PrecacheGameObject(DungeonUtils.LoadFXPrefab(e), amount));
		}
	}

	/// <summary>
	/// An empty attack id skips the lookup, and attacks that are not found add nothing.
	/// </summary>
	private static void PrecacheAttackFXs(ClassRef classRef, int amount)
	{
		AttackRef firstAttack = classRef.attackId1.Length == 0 ? null : Reference.Find<AttackRef>(classRef.attackId1);
		if (firstAttack != null)
		{
			PrecacheFXs(firstAttack.effects, amount);
		}
		AttackRef secondAttack = classRef.attackId2.Length == 0 ? null : Reference.Find<AttackRef>(classRef.attackId2);
		if (secondAttack != null)
		{
			PrecacheFXs(secondAttack.effects, amount);
		}
	}

	/// <summary>
	/// One temporary instance is made to read the effect ids of its animation events and is then
	/// destroyed. Only amount - 1 further copies are requested, and none when amount is 1 or less.
	/// </summary>
	public static void PrecacheActorPrefab(UnityEngine.GameObject actorPefab, int amount)
	{
		if (actorPefab == null)
		{
			return;
		}
		UnityEngine.GameObject instance = GameObjectCache.Instantiate(actorPefab);
		FXsAnimationEventHandler handler = instance.GetComponent<FXsAnimationEventHandler>();
		if (handler != null)
		{
			foreach (FXsAnimationEventHandler.FXEvent fxEvent in handler.fxEvents)
			{
				GameObjectCache.PrecacheGameObject(DungeonUtils.LoadFXPrefab(fxEvent.effectId), amount);
			}
		}
		GameObjectCache.Destroy(instance);
		if (0 < amount - 1)
		{
			GameObjectCache.PrecacheGameObject(actorPefab, amount - 1);
		}
	}

	public static void PrecacheProjectile(string projectileId, int amount)
	{
		GameObjectCache.PrecacheGameObject(DungeonUtils.LoadFXPrefab(projectileId), amount);
	}
}
