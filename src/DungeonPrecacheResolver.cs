/*
 * Collects dungeon preloading work as a list of deferred steps and runs them one at a time, so a
 * caller can spread the loading across frames. Init queues hero steps, then monster steps, then
 * effect steps, and NextStep(i) runs the i-th step by calling back into this resolver's private
 * methods. Those methods share one XmlDocument to build parameter elements for ability and attack
 * refs, and they track which refs were already built. Terminate unloads the cached monster
 * textures and clears those XML elements. The constructor reads the stages and loot resolvers from
 * the context's processes, so both must already be registered there.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using System.Linq;

using Random = UnityEngine.Random; 

public class DungeonPrecacheResolver : GameProcess
{
	private DungeonStagesResolver _stagesResolver = null;
	private DungeonLootResolver _lootResolver = null;
	private DungeonContext _ctx = null;
	/// <summary>
	/// Filled in the order Init adds steps; the index passed to NextStep refers to this order.
	/// </summary>
	private List<IPrecacheStep> steps = new List<IPrecacheStep>();
	/// <summary>
	/// Refs whose paramsXml was already built; the Contains checks use this list so a ref shared by
	/// several heroes or monsters is parsed only once, and Terminate walks it to drop the elements.
	/// </summary>
	private List<AbilityRef> abilitiesRefs = new List<AbilityRef>();
	private List<AttackRef> attacksRefs = new List<AttackRef>();
	/// <summary>
	/// Keyed by the path relative to the monster textures folder; every value is unloaded in
	/// Terminate.
	/// </summary>
	private Dictionary<string, Texture> monstersTextureCache = new Dictionary<string, Texture> ();

	public DungeonPrecacheResolver(DungeonContext ctx)
	{
		_ctx = ctx;
		_stagesResolver = ctx.processes.Get<DungeonStagesResolver>();
		_lootResolver = _ctx.processes.Get<DungeonLootResolver>();
	}

	/// <summary>
	/// The setter does nothing, so the count always matches the current step list.
	/// </summary>
	public int amountSteps
	{
		get { return steps.Count; }
		private set { }
	}

	/// <summary>
	/// Calling Init again without Clear appends a second copy of every step.
	/// </summary>
	public void Init()
	{
		AddHeroesSteps();
		AddMonstersSteps();
		AddFXsSteps();
	}

	public void Clear()
	{
		steps.Clear();
	}

	/// <summary>
	/// step must be between 0 and amountSteps - 1; the list indexer throws for any other value.
	/// </summary>
	public void NextStep(int step)
	{
		steps[step].Cache(this);
	}

	public override void Start()
	{
		base.Start();
	}

	public override void Terminate()
	{
		// The dictionary keeps its entries after unloading, so CreateTexture would return the
		// unloaded textures if called again.
		foreach(KeyValuePair<string, Texture> item in monstersTextureCache)
			Resources.UnloadAsset(item.Value);
		
		// Drops the shared document and every parameter element built from it on the tracked refs.
		doc = null;
		abilitiesRefs.ForEach(delegate (AbilityRef a) {
			a.paramsXml = null;
		});

		attacksRefs.ForEach(delegate (AttackRef a) {
			a.paramsXml = null;
		});

		base.Terminate();
	}

	/// <summary>
	/// Owner document for every element made by CreateElementFromText for abilities and attacks.
	/// </summary>
	private XmlDocument doc = new XmlDocument();

	/// <summary>
	/// Null refs are ignored, and a ref already in abilitiesRefs keeps its existing element.
	/// </summary>
	private void PreCacheAbilityXml(AbilityRef reference)
	{
		if (reference != null && ! abilitiesRefs.Contains(reference))
		{
			reference.paramsXml = MonoUtils.CreateElementFromText(doc, reference.id, reference.paramsAbility);
			abilitiesRefs.Add(reference);
		}
	}

	private void PreCacheAttackXml(string id)
	{
		// An empty id means the slot has no attack and skips the lookup; id itself must be
		// non-null because of the Length check.
		AttackRef r = id.Length == 0 ? null : Reference.Find<AttackRef>(id);
		if (r != null && ! attacksRefs.Contains(r))
		{
			r.paramsXml = MonoUtils.CreateElementFromText(doc, r.id, r.paramsAbility);
			attacksRefs.Add(r);
		}
	}

	private void PreCacheAbilitiesXml(List<string> abilities)
	{
		abilities.ForEach(delegate (string id) {
			PreCacheAbilityXml(Reference.Find<AbilityRef>(id));
		});
	}

	/// <summary>
	/// Pools one model instance, then one instance of each extra item model, item projectile and
	/// item effect, then hero ability effects, ability and both attack XML elements, and the
	/// portrait prefab.
	/// </summary>
	private void PreCacheHero(Hero h, List<IEquippable> items)
	{
		ClassHeroRef characterRef = Reference.Get<ClassHeroRef>(h.refId);
		string prefabName = _ctx.processes.Get<ActorsSpawner>().GetModelPrefabName(characterRef);

		ActorViewHelper.PrecacheActorPrefab(AssetBundlesUtils.LoadPrefab(App.dungeonCharactersPath + prefabName), 1);
		List<ExtraModelData> extraModels = ActorViewHelper.GetExtraModels(items);
		foreach(ExtraModelData emd in extraModels)
		{
			GameObject gameObject = AssetBundlesUtils.LoadPrefab(App.dungeonHeroesItemsPath + emd.prefabName);
			if (gameObject != null)
			{
				GameObjectCache.PrecacheGameObject(gameObject, 1);
			}
		}

		items.ForEach(delegate(IEquippable i)
		              {
			ProjectileItemRef proRef = i.GetItemRef() as ProjectileItemRef;
			if (proRef != null)
			{
				GameObject gameObject = DungeonUtils.LoadFXPrefab(proRef.projectileFx);
				if (null != gameObject)
				{
					GameObjectCache.PrecacheGameObject(gameObject, 1);
				}
			}


			if (i.GetItemEffect(_ctx.app.coreCtx) != null)
			{
				ActorViewHelper.PrecacheFXs(i.GetItemEffect(_ctx.app.coreCtx).reference.effects, 1);
			}
		});

		ActorViewHelper.PrecacheFXs(characterRef, extraModels, h.abilities_v2);

		PreCacheAbilitiesXml(h.abilities_v2);
		PreCacheAttackXml(characterRef.attackId1);
		PreCacheAttackXml(characterRef.attackId2);

		GameObjectCache.PrecacheGameObject(AssetBundlesUtils.LoadPrefab(App.uiPath + "HeroesPortraits/HeroPortrait" + characterRef.texturePortrait), 1);
	}

	private void PreCacheHero(Hero h)
	{
		// Used when a step has no explicit item list; the hero's items come from
		// GetItemsWithDefaults.
		PreCacheHero(h, ActorViewHelper.GetItemsWithDefaults(h.refId, _ctx.app.coreCtx));
	}

	private void AddHeroesSteps()
	{
		List<Hero> heroes = _ctx.app.coreCtx.heroesInParty.Get();
		ActorsSpawner spawner = _ctx.processes.Get<ActorsSpawner>();

		// The preview hero is queued first and uses its own item list instead of the defaults.
		if (spawner.previewHero != null)
			steps.Add(new PrecacheHeroStep(spawner.previewHero, spawner.previewHeroItems));

		heroes.ForEach(delegate(Hero h)
		{
			steps.Add(new PrecacheHeroStep(h));
		});

		// Tutorial stage 1 adds the rescue hero and four meteor effects; stage 4 adds the
		// boss-fight hero after a full skill upgrade, so its abilities_v2 list holds every skill
		// and all of them are precached.
		if (_ctx.app.coreCtx.isTutorial)
		{
			if (_ctx.app.coreCtx.tutorial.stage == Tutorial.Stage.STAGE_1_DUNGEON)
			{
				Hero hero = new Hero();
				hero.Configure(_ctx.app.coreCtx.tutorial.GetCfg().heroForRescue);

				steps.Add(new PrecacheHeroStep(hero));
				steps.Add(new PrecacheFXsStep(DungeonUtils.LoadFXPrefab(_ctx.app.conf.tutorial.meteorFxId), 4));
			}
			else if (_ctx.app.coreCtx.tutorial.stage == Tutorial.Stage.STAGE_4_DUNGEON)
			{
				Hero hero = new Hero();
				hero.Configure(_ctx.app.coreCtx.tutorial.GetCfg().heroForBossCombat);
				// get all skils fot combat
				new SkillsTreeCalculator(hero).FullUpgrade(_ctx.app.coreCtx);

				steps.Add(new PrecacheHeroStep(hero));
			}
		}

		// Two monster health bars are pooled for every dungeon, even when no monsters are listed.
		steps.Add(new PrecacheFXsStep(AssetBundlesUtils.LoadPrefab(App.dungeonPath + HealthBar.PrefabNameByType(HealthBar.Type.MONSTER)), 2));
	}

	private void AddMonstersSteps()
	{
		// Maps a monster id to its maximum count, which becomes the number of instances pooled for
		// it. A null map skips the monster steps and the hero health bar.
		Dictionary<string, int> maxMonsters = _stagesResolver.GetMonstersMaximums();
		if (maxMonsters == null) return;

		foreach(KeyValuePair<string, int> monstersMaximum in maxMonsters)
		{
			steps.Add(new PrecacheMonstersStep(monstersMaximum.Key, monstersMaximum.Value));
		}

		// The HERO-type health bar is queued only when at least one monster id exists.
		if (0 < maxMonsters.Count)
			steps.Add(new PrecacheFXsStep(AssetBundlesUtils.LoadPrefab(App.dungeonPath + HealthBar.PrefabNameByType(HealthBar.Type.HERO)), 2));
	}

	private void PreCacheMonsters(string id, int amount)
	{
		// An id with no monster ref is skipped without error.
		ClassMonsterRef classMonster = DungeonSpawnResolver.GetMonsterRef(id);
		if (classMonster != null)
		{
			ActorViewHelper.PrecacheActorPrefab(AssetBundlesUtils.LoadPrefab(App.dungeonCharactersPath + classMonster.modelPrefabName), amount);
			foreach(ExtraModelData item in classMonster.extraModelsParsed)
			{
				GameObject gameObject = ActorViewHelper.GetModelPrefab(item.prefabName, true);
				if (gameObject != null)
				{
					GameObjectCache.PrecacheGameObject(gameObject, amount);
				}
			}
			ActorViewHelper.PrecacheProjectile(classMonster.rangeAttackPrefabName, amount);
			ActorViewHelper.PrecacheFXs(classMonster, classMonster.extraModelsParsed, amount);

			classMonster.abilitiesRef.ForEach(delegate (AbilityMonsterRef a)
			{
				PreCacheAbilityXml(a);
			});

			classMonster.extraAbilities.ForEach(delegate (ClassMonsterRef.Ability a)
			{
				PreCacheAbilityXml (AbilityMonsterRef.Find(a.refId, true));
			});

			PreCacheAttackXml(classMonster.attackId1);
			PreCacheAttackXml(classMonster.attackId2);

			// Loads the monster's texture into monstersTextureCache so later lookups reuse it.
			CreateTexture(classMonster.texture);
		}
	}

	/// <summary>
	/// Returns null for an empty path without loading anything. Otherwise the first call stores
	/// whatever LoadTexture returns, so each path is loaded at most once.
	/// </summary>
	public Texture CreateTexture(string path)
	{
		Texture texture = null;
		if (0 < path.Length && ! monstersTextureCache.TryGetValue(path, out texture))
		{
			texture = AssetBundlesUtils.LoadTexture (App.texturesDungeonMonstersPath + path);
			monstersTextureCache.Add(path, texture);
		}

		return texture;
	}

	private void AddFXsSteps()
	{
		App.Configuration conf = _ctx.app.conf;

		// The second argument is the number of instances pooled, for example four of the decay
		// effect for up to four simultaneous targets.
		steps.Add(new PrecacheFXsStep(DungeonUtils.LoadFXPrefab(conf.globalEffects.fearEffectName), 1));
		steps.Add(new PrecacheFXsStep(DungeonUtils.LoadFXPrefab(conf.globalEffects.stunEffectName), 2));
		steps.Add(new PrecacheFXsStep(DungeonUtils.LoadFXPrefab("b_charge"), 1));
		steps.Add(new PrecacheFXsStep(DungeonUtils.LoadFXPrefab("b_decay"), 4));
		steps.Add(new PrecacheFXsStep(DungeonUtils.LoadFXPrefab("b_decay_hero"), 4));
		steps.Add(new PrecacheFXsStep(DungeonUtils.LoadFXPrefab(conf.globalEffects.turnToEvilEffectName), 2));
		steps.Add(new PrecacheFXsStep(DungeonUtils.LoadFXPrefab(conf.globalEffects.tauntEffectName), 3));
		steps.Add(new PrecacheFXsStep(DungeonUtils.LoadFXPrefab(conf.globalEffects.selectionCombatLineEffectName), 2));
		steps.Add(new PrecacheFXsStep(DungeonUtils.LoadFXPrefab(conf.globalEffects.selectionCombatEffectName), 2));

		Dictionary<string, int> lootPrefabs = _lootResolver.GetLootPrefabs();
		// Loot prefab names with their counts, each pooled that many times.
		foreach(KeyValuePair<string, int> lootPrefab in lootPrefabs)
			steps.Add(new PrecacheFXsStep(DungeonUtils.LoadFXPrefab(lootPrefab.Key), lootPrefab.Value));

		steps.Add(new PrecacheFXsStep(DungeonUtils.LoadFXPrefab(conf.globalEffects.resurrectEffectName), 1));
		steps.Add(new PrecacheFXsStep(DungeonUtils.LoadFXPrefab(conf.globalEffects.resurrectOneEffectName), 1));		
	}

	private void PrecacheFXs(GameObject prefab, int amount)
	{
		GameObjectCache.PrecacheGameObject (prefab, amount);
	}

	private void AddUISteps()
	{
		// Call steps wrap work that is not a single prefab, such as warming item textures for all
		// loot.
		steps.Add(new PrecacheCallStep(delegate() {
			List<IItemRef> lootItems = _lootResolver.GetAllLootItems();
			foreach(IItemRef item in lootItems)
			{
				Texture2DCache.GetTexture("Items/" + item.GetItemRef().texture);
			}
		}));

		steps.Add(new PrecacheCallStep(delegate() { _ctx.processes.Get<CombatInputResolver>().PrecacheCombatUI(); }));
		steps.Add(new PrecacheFXsStep(AssetBundlesUtils.LoadPrefab(App.uiPath + "WinLoseDialog"), 1));

		if (_ctx.app.coreCtx.isTutorial)
		{
			steps.Add(new PrecacheFXsStep(AssetBundlesUtils.LoadPrefab(App.uiPath + "TutorialFinger"), 1));
			steps.Add(new PrecacheFXsStep(AssetBundlesUtils.LoadPrefab(App.uiPath + "TutorialWindow"), 1));
		}
	}

	/// <summary>
	/// A unit of deferred preload work; NextStep hands it this resolver so it can reach the private
	/// methods.
	/// </summary>
	private interface IPrecacheStep
	{
		void Cache(DungeonPrecacheResolver resolver);
	}

	private class PrecacheHeroStep : IPrecacheStep
	{
		private Hero _hero = null;
		private List<IEquippable> _items = null;

		public PrecacheHeroStep(Hero hero)
		{
			_hero = hero;
		}

		public PrecacheHeroStep(Hero hero, List<IEquippable> items)
		{
			_hero = hero;
			_items = items;
		}

		public void Cache(DungeonPrecacheResolver resolver)
		{
			// A step built without items uses the hero's default equipment.
			if (_items == null)
				resolver.PreCacheHero(_hero);
			else
				resolver.PreCacheHero(_hero, _items);
		}
	}

	private class PrecacheMonstersStep : IPrecacheStep
	{
		private string _id = "";
		private int _amount = 0;

		public PrecacheMonstersStep(string id, int amount)
		{
			_id = id;
			_amount = amount;
		}

		public void Cache(DungeonPrecacheResolver resolver)
		{
			resolver.PreCacheMonsters(_id, _amount);
		}
	}

	private class PrecacheFXsStep : IPrecacheStep
	{
		/// <summary>
		/// Despite the name, any prefab is pooled this way, including health bars and UI dialogs.
		/// </summary>
		private GameObject _prefab;
		private int _amount = 0;

		public PrecacheFXsStep(GameObject prefab, int amount)
		{
			_prefab = prefab;
			_amount = amount;
		}

		public void Cache(DungeonPrecacheResolver resolver)
		{
			resolver.PrecacheFXs(_prefab, _amount);
		}
	}

	private class PrecacheCallStep : IPrecacheStep
	{
		private Action _action;

		public PrecacheCallStep(Action action)
		{
			_action = action;
		}

		public void Cache(DungeonPrecacheResolver resolver)
		{
			// Runs the stored delegate through LangUtils.InvokeEvent.
			LangUtils.InvokeEvent(_action);
		}
	}
}
