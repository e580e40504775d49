/*
 * Holds the game's core runtime state: an entity list with filtered views for heroes, items, runic
 * items and boxes, plus the player, tutorial, analytics, features and events-data entities.
 * Initialize must run first, because it builds the filters and then caches the configuration
 * tables that later pricing and item scaling read: loot and scaled item lookups, base values,
 * upgrade price sums, speed-up tiers, cumulative training costs and hero abilities. Entities come
 * either from SetDefaultEntities for a fresh game or from ConfigurationEntities for loaded data.
 * Both paths wire the player's currency events so the core save gets marked dirty.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public class CoreContext
{
	/// <summary>
	/// Holds callbacks that other code subscribes to; Shutdown drops every subscriber by nulling
	/// the delegate.
	/// </summary>
	public class Events
	{
		/// <summary>
		/// Invoked by RecalculatePartyLevel with the old and new party level, and only when the
		/// value actually changed.
		/// </summary>
		public System.Action<int, int> OnPartyLevelChanged;
		public Events ()
		{
		}

		public void Shutdown() {
			this.OnPartyLevelChanged = null;
		}
	};
	public Events events = new Events();
	/// <summary>
	/// Indexed by rarity, with five buckets created in CachItemsConfData. Each list holds the item
	/// refs whose inLoot is 1, in ascending level order.
	/// </summary>
	public List<List<ItemRef>> lootItemRefs = new List<List<ItemRef>>();
	/// <summary>
	/// Indexed by rarity, then level, then typeId, giving the non-loot item of that type at that
	/// level. When several items share a key, the one with the lowest main property value is kept.
	/// Read by GetScaledItemRef.
	/// </summary>
	private List<List<Dictionary<string, ItemRef>>> scaledItemRefs = new List<List<Dictionary<string, ItemRef>>>();
	/// <summary>
	/// Forty slots indexed by the integer value of a limited property name; a slot is NaN where the
	/// combat configuration gives no base value.
	/// </summary>
	public List<float> baseValues;

	public EntityList entities;
	public	EntityClassFilter<Hero> heroes;
	public	EntityClassFilter<Hero> heroesInParty;
	public	EntityClassFilter<Hero> heroesInReserve;
	public	EntityClassFilter<Item> items;
	public	EntityClassFilter<Item> itemsInIventory;
	public	EntityClassFilter<Item> itemsPutOn;
	public	EntityClassFilter<RunicItem> runicItems;
	public	EntityClassFilter<RunicItem> runicItemsInIventory;
	public	EntityClassFilter<RunicItem> runicItemsPutOn;
	public EntityClassFilter<Box> boxes;

	public PlayerData player;
	/// <summary>
	/// Zero doubles as "not yet computed": the partyLevel getter recomputes the value while it
	/// equals 0.
	/// </summary>
	public Zenmetor.RuntimeDataProtection.Encrypted<int> _partyLevel = 0;

	public Features features;
	public	Tutorial tutorial;
	public	EventsData eventsData;
	public	AnalyticsData analytics;
	private MissionManager _missionManager;
	private GameEventManager _gameEventManager;
	public App app;
	/// <summary>
	/// Set by CheckFeatureVersions when the stored abilitiesTree version is deprecated against the
	/// configured versions.
	/// </summary>
	public bool heroAbilitiesVersionDeprecated = false;

	public	CoreContext(App app)
	{
		this.app = app;
		events = new Events();
	}

	/// <summary>
	/// Splits all item references into loot lists and the scaled lookup, per rarity. Rarity must
	/// cast to 0..4, since only five buckets exist. Sorting by level first keeps each loot list in
	/// ascending level order.
	/// </summary>
	private void CachItemsConfData()
	{
		List<ItemRef> allItems = Reference.GetList<ItemRef>();

		for (int i = 0; i<5; ++i) {
			lootItemRefs.Add (new List<ItemRef>());
			scaledItemRefs.Add (new List<Dictionary<string, ItemRef>>());
		}

		allItems.Sort ((x,y) => x.level == y.level? 0 : (x.level < y.level ? -1 : 1) );
			
		allItems.ForEach (delegate(ItemRef r) {
			if ( 1 == r.inLoot ) {
				lootItemRefs[(int)r.rarity].Add(r);
			} else {
				List<Dictionary<string, ItemRef>> scaledByRarity = scaledItemRefs[(int)r.rarity];
				// Grows the per-level list until index r.level exists; for example, a level 3 item
				// on an empty list adds dictionaries for levels 0 through 3.
				while (r.level >= scaledByRarity.Count) {
					scaledByRarity.Add(new Dictionary<string, ItemRef> ());
				}
				Dictionary<string, ItemRef> scaledByLevel = scaledByRarity[r.level];
				ItemRef otherItemRef;
				ActorProperty propEnumValue;
				float propValue, otherPropValue;
				// When an item of the same typeId already sits at this level, the one with the
				// strictly lower main property value wins, so a tie keeps the earlier item.
				if (scaledByLevel.TryGetValue(r.typeId, out otherItemRef)) {
					otherItemRef.GetMainProperty(out propEnumValue, out otherPropValue);
					r.GetMainProperty(out propEnumValue, out propValue);
					if (propValue < otherPropValue) {
						scaledByLevel[r.typeId] = r;
					}
				} else {
					scaledByLevel[r.typeId] = r;
				}
			}
		});
	}

	/// <summary>
	/// Builds all configuration-derived caches and is called from Initialize. GetExtraPriceForPack
	/// reads the training cost table filled by CacheSpeedUp, so pack prices are only valid after
	/// this runs.
	/// </summary>
	void CacheConfData()
	{
		CachItemsConfData();
		baseValues = new List<float>(40);
		List<App.Configuration.Combat.LimitedProperty> limitedProperties = app.conf.combat.limitedProperties;
		// For each of the 40 indexes, takes the first limited property whose name casts to that
		// index and stops looking.
		for( int i=0; i<40; ++i ) {
			baseValues.Add(float.NaN);
			for (int k = 0; k < limitedProperties.Count; k++)
			{
				if (i == (int) limitedProperties[k].name)
				{
					baseValues[i] = limitedProperties[k].baseValue;
					break;
				}
			}
		}
		CacheUpgradePrices();
		CacheSpeedUp();
		CacheItemRefsMaxProperty ();
		CacheHeroesActiveAbilities ();
	}

	/// <summary>
	/// Later heroes with the same slot overwrite earlier ones, so the result keeps the last hero
	/// listed for each slot.
	/// </summary>
	public Dictionary<int, Hero> GetHeroesSlotDictionary(List<Hero> list) {
		Dictionary<int, Hero> result = new Dictionary<int, Hero>();
		foreach(Hero hero in list) {
			result[hero.slot] = hero;
		}
		return result;
	}
	public Dictionary<int, Hero> GetHeroesInPartySlotDictionary() {
		return GetHeroesSlotDictionary(heroesInParty.Get());
	}
	/// <summary>
	/// Later heroes with the same refId overwrite earlier ones.
	/// </summary>
	public Dictionary<string, Hero> GetHeroesRefDictionary(List<Hero> list) {
		Dictionary<string, Hero> result = new Dictionary<string, Hero>();
		foreach(Hero hero in list) {
			result[hero.refId] = hero;
		}
		return result;
	}
	public Dictionary<string, Hero> GetHeroesRefDictionary() {
		return GetHeroesRefDictionary(heroes.Get());
	}

	/// <summary>
	/// Lazily sums hero levels on first read. With no heroes the sum is 0, so it is recomputed on
	/// every read in that case. The setter does nothing.
	/// </summary>
	public int partyLevel {
		get {
			if (0 == _partyLevel) {
				_partyLevel = GetPartyLevel(heroes.Get(), 0);
			}
			return _partyLevel;
		}
		private set {}
	}
	
	/// <summary>
	/// Recomputes the level sum and fires OnPartyLevelChanged only on a change, but refreshes the
	/// top bar every time. For example, heroes at levels 3 and 5 give 8.
	/// </summary>
	public void RecalculatePartyLevel(){
		int old = _partyLevel;
		_partyLevel = GetPartyLevel(heroes.Get(), 0);
		if (old != _partyLevel) {
			LangUtils.InvokeEvent(events.OnPartyLevelChanged, old, _partyLevel);
		}
		app.uiCtx.UpdateTopBar();
	}
	/// <summary>
	/// Returns startSumm plus every hero's level. GetPartyLevelWithExtraHero passes a hero's level
	/// as startSumm to count a hero not in the list.
	/// </summary>
	private static int GetPartyLevel(List<Hero> heroes, int startSumm){
		int levelSumm = startSumm;
		heroes.ForEach(h => {
			levelSumm += h.level;
		});
		return levelSumm;
	}
	public int GetPartyLevelWithExtraHero(Hero hero){
		return GetPartyLevel(heroes.Get(), hero.level);
	}

	/// <summary>
	/// Gives the level a pack's hero starts at. VGP and COMMON use the pack level. UNCOMMON raises
	/// it to half the highest owned hero level, using integer division. RARE raises it to the
	/// highest owned hero level. Any other rarity gives 0. For example, pack level 4 with heroes at
	/// 7 and 12: UNCOMMON gives 6 and RARE gives 12.
	/// </summary>
	public int GetLevelForPack(HeroPackRef heroPackRef) {
		switch (heroPackRef.rarity) {
		case HeroPackRef.PackRarity.VGP:
			return heroPackRef.level;
		case HeroPackRef.PackRarity.COMMON:
			return heroPackRef.level;
		case HeroPackRef.PackRarity.UNCOMMON: {
				int level = heroPackRef.level;
				foreach (Hero hero in heroes) {
					int halfLevel = hero.level / 2;
					if (halfLevel > level)
						level = halfLevel;
				}
				return level;
			}
		case HeroPackRef.PackRarity.RARE: {
				int level = heroPackRef.level;
				foreach (Hero hero in heroes) {
					if (hero.level > level)
						level = hero.level;
				}
				return level;			
			}
		default:
			return 0;
		}
	}
	/// <summary>
	/// Converts a soft-currency price to hard currency by dividing by the configured multiplier and
	/// rounding up; for example, 250 soft with multiplier 100 gives 3. Any other currency string
	/// returns the price unchanged.
	/// </summary>
	private int GetItemHardCost(ItemRef itemRef){
		int price = itemRef.price;
		bool isCurrencySoft = ("soft" == itemRef.currency);
		if (isCurrencySoft) {
			return Mathf.CeilToInt((1.0f * price) / app.conf.shopConfig.hardToSoftMultiplyer);
		} else {
			return price;
		}
	}
	/// <summary>
	/// Returns zero for NOT_DUMMY and VGP packs. Otherwise it sums the hard cost of each pack item
	/// scaled to the unlocked item level, skipping null refs. It adds the cumulative training cost
	/// at index level - 1, scales by the coefficient and rounds up. Level must be at least 1; level
	/// 1 reads index 0, which is 0.
	/// </summary>
	private int GetExtraPriceForPack(HeroPackRef heroPackRef, int level, float extraPriceCoef) {
		if (HeroPackRef.PackRarity.NOT_DUMMY == heroPackRef.rarity)
			return 0;
		if (heroPackRef.rarity == HeroPackRef.PackRarity.VGP)
			return 0;
		int itemsCost = 0;
		heroPackRef.itemRefs.ForEach(delegate(ItemRef itemRef){
			ItemRef scaledItemRef = GetScaledItemRef(itemRef, app.uiCtx.itemUnlockedLevel);
			if (null != scaledItemRef)
				itemsCost += GetItemHardCost(scaledItemRef);
		});
		return Mathf.CeilToInt(extraPriceCoef * (itemsCost + _generalSpeedUpTrainingCost[level - 1]));
	}
	/// <summary>
	/// Adds the extra pack price to the base price. The special discount removes a whole percentage
	/// using integer arithmetic: for example, price 199 at 15 percent loses 2985 / 100 = 29, giving
	/// 170.
	/// </summary>
	public int GetPriceForPack(HeroPackShopItem shoptItem, HeroPackRef heroPackRef, bool specialDiscount) {
		int level = GetLevelForPack(heroPackRef);
		int price = shoptItem.price + GetExtraPriceForPack(heroPackRef, level, shoptItem.extraPriceCoef);
		if (specialDiscount)
			price -= (price * shoptItem.specialDiscount) / 100;
		return price;
	}
	/// <summary>
	/// Applies the special discount only when the pack's hero matches the UI context's discounted
	/// hero id.
	/// </summary>
	public int GetPriceForPack(HeroPackShopItem shoptItem, HeroPackRef heroPackRef) {
		return GetPriceForPack(shoptItem, heroPackRef, heroPackRef.heroRef == app.uiCtx.specialDiscountHeroRefID);
	}
	public int GetPriceForPack(HeroPackShopItem shoptItem, bool specialDiscount) {
		HeroPackRef heroPackRef = Reference.Get<HeroPackRef>(shoptItem.id);
		return GetPriceForPack(shoptItem, heroPackRef, specialDiscount);
	}
	public int GetPriceForPack(HeroPackShopItem shoptItem) {
		HeroPackRef heroPackRef = Reference.Get<HeroPackRef>(shoptItem.id);
		return GetPriceForPack(shoptItem, heroPackRef);
	}
	
	/// <summary>
	/// Same calculation as GetPriceForPack, but it starts from oldPrice and oldextraPriceCoef. The
	/// discount rule matches the two-argument GetPriceForPack.
	/// </summary>
	public int GetOldPriceForPack(HeroPackShopItem shoptItem, HeroPackRef heroPackRef) {
		int level = GetLevelForPack(heroPackRef);
		int price = shoptItem.oldPrice + GetExtraPriceForPack(heroPackRef, level, shoptItem.oldextraPriceCoef);
		if (heroPackRef.heroRef == app.uiCtx.specialDiscountHeroRefID)
			price -= (price * shoptItem.specialDiscount) / 100;
		return price;
	}
	public int GetOldPriceForPack(HeroPackShopItem shoptItem) {
		HeroPackRef heroPackRef = Reference.Get<HeroPackRef>(shoptItem.id);
		return GetOldPriceForPack(shoptItem, heroPackRef);
	}

	/// <summary>
	/// Returns the item of the same rarity and typeId at scaledLevel from the scaled lookup.
	/// Returns the input itemRef when it already has that level or when no entry exists.
	/// </summary>
	public ItemRef GetScaledItemRef(ItemRef itemRef, int scaledLevel) {
		if (itemRef.level == scaledLevel) {
			return itemRef;
		}
		List<Dictionary<string, ItemRef>> list = scaledItemRefs[(int)itemRef.rarity];
		ItemRef result;
		if (scaledLevel < list.Count && list[scaledLevel].TryGetValue(itemRef.typeId, out result)) {
			return result;
		}
		return itemRef;
	} 

	/// <summary>
	/// Each read builds a new list, plain items first and then runic items.
	/// </summary>
	public List<IEquippable> allItems {
		get {
			List<IEquippable> result = new List<IEquippable>();
			result.AddRange(items.Cast<IEquippable>());
			result.AddRange(runicItems.Cast<IEquippable>());
			return result;
		}
	}
	/// <summary>
	/// Each read builds a new list of inventory-slot items of both kinds.
	/// </summary>
	public List<IEquippable> allItemsInInventory {
		get {
			List<IEquippable> result = new List<IEquippable>();
			result.AddRange(itemsInIventory.Cast<IEquippable>());
			result.AddRange(runicItemsInIventory.Cast<IEquippable>());
			return result;
		}
	}
	/// <summary>
	/// Each read builds a new list of equipped items of both kinds.
	/// </summary>
	public List<IEquippable> allItemsPutOn {
		get {
			List<IEquippable> result = new List<IEquippable>();
			result.AddRange(itemsPutOn.Cast<IEquippable>());
			result.AddRange(runicItemsPutOn.Cast<IEquippable>());
			return result;
		}
	}

	/// <summary>
	/// True while a tutorial entity is held; RemoveTutorial sets it to null. Assigned values are
	/// ignored.
	/// </summary>
	public bool isTutorial {
		get { return null != tutorial; }
		set {}
	}

	/// <summary>
	/// Only the first dungeon stage counts here.
	/// </summary>
	public bool isTutorialIntro {
		get { return null != tutorial && tutorial.stage == Tutorial.Stage.STAGE_1_DUNGEON; }
		set {}
	}

	public MissionManager missionManager {
		get {return _missionManager;}
		private set { _missionManager = value; }
	}

	public GameEventManager gameEventManager {
		get {return _gameEventManager;}
		private set { _gameEventManager = value; }
	}

	/// <summary>
	/// Fills each hero class's cachedAbilities for slots 1 to 3 with the first ability in
	/// abilitiesRef whose slot matches. Slots with no matching ability are left unchanged.
	/// </summary>
	private void CacheHeroesActiveAbilities() {
		List<ClassHeroRef> heroClassList = Reference.GetList<ClassHeroRef>();
		foreach (ClassHeroRef heroClass in heroClassList) {
			List<AbilityHeroRef> activeAbilities = new List<AbilityHeroRef> (heroClass.abilitiesRef);
			for (int i = 1; i <= 3; i++) {
				foreach (AbilityHeroRef ability in activeAbilities)
					if (ability.slot == i) {
						heroClass.cachedAbilities [i] = ability;
						break;
				}
			}
		}
	}

	/// <summary>
	/// Stores on each item reference the main property value that GetUpgradedMainPropertyValue
	/// reports when given 10.
	/// </summary>
	private void CacheItemRefsMaxProperty() {
		List<ItemRef> items = Reference.GetList<ItemRef>();
		foreach (ItemRef itemRef in items) {
			ActorProperty property;
			float value;
			ActorConfCalculator.GetUpgradedMainPropertyValue(
				itemRef, 10, out property, out value, this);
			itemRef.maxMainProperty = value;
		}
	}

	/// <summary>
	/// Precomputes summed upgrade costs for each of five rarities and every range of consecutive
	/// upgrade steps. Entry [i][j][n] sums the soft prices and other currencies of steps j through
	/// j + n. For example, with 3 upgrade refs, [i][0] holds ranges 0..0, 0..1 and 0..2, while
	/// [i][2] holds only 2..2. Once built, later calls return early.
	/// </summary>
	private void CacheUpgradePrices() {
		if (_upgradePricesCache != null)
			return;
		_upgradePricesCache = new List<List<List<UpgradePrice>>>();
		for (int i = 0; i < 5; i++) {
			_upgradePricesCache.Insert(i, new List<List<UpgradePrice>>());
			for (int j = 0; j < Reference.cache.upgradeRefs.Count; j++) {
				_upgradePricesCache[i].Insert(j, new List<UpgradePrice>());
				for (int k = j + 1; k <= Reference.cache.upgradeRefs.Count; k++) {
					UpgradePrice price = new UpgradePrice();
					for (int l = j; l < k; l++) {
						ItemUpgradeRef upgradeRef = Reference.cache.upgradeRefs[l];
						price.sumSoftPrice += upgradeRef.softPrices[i];
						foreach (PlayerData.Currency currency in upgradeRef.currencies[i])
							price.AddCurrency(currency);
					}
					_upgradePricesCache[i][j].Add(price);
				}
			}
		}
	}

	/// <summary>
	/// Requires upgradeFrom &lt; upgradeTo &lt;= the number of upgrade refs. For example, from 1 to
	/// 3 reads [rarity][1][1], the sum of steps 1 and 2.
	/// </summary>
	public UpgradePrice GetUpgradePrice(int upgradeFrom, int upgradeTo, ItemRarity rarity) {
		return _upgradePricesCache[(int)rarity][upgradeFrom][upgradeTo - (upgradeFrom + 1)];
	}

	/// <summary>
	/// Creates the entity list and its filtered views, then the configuration caches, managers and
	/// analytics. Party heroes have a negative slot and reserve heroes a zero or positive one.
	/// Items are split by whether their slot is INVENTORY.
	/// </summary>
	public void Initialize()
	{
		entities = new EntityList();
		heroes = new EntityClassFilter<Hero>(entities);
		heroesInParty = new EntityClassFilter<Hero>(entities, (Hero h) => { return h.slot < 0; });
		heroesInReserve = new EntityClassFilter<Hero>(entities, (Hero h) => { return h.slot >= 0;});
		itemsInIventory = new EntityClassFilter<Item>(entities, (Item i) => { return (ItemSlot.INVENTORY == i.slot);});
		itemsPutOn = new EntityClassFilter<Item>(entities, (Item i) => { return (ItemSlot.INVENTORY != i.slot);});
		runicItemsInIventory = new EntityClassFilter<RunicItem>(entities, (RunicItem i) => { return (ItemSlot.INVENTORY == i.slot);});
		runicItemsPutOn = new EntityClassFilter<RunicItem>(entities, (RunicItem i) => { return (ItemSlot.INVENTORY != i.slot);});
		items = new EntityClassFilter<Item>(entities);
		boxes = new EntityClassFilter<Box>(entities);
		runicItems = new EntityClassFilter<RunicItem>(entities);
		CacheConfData();
		_missionManager = new MissionManager();
		_gameEventManager = new GameEventManager();

		GameAnalytics.Configure(this);
	}

	/// <summary>
	/// Stops analytics, detaches the currency handlers from the player and clears all event
	/// subscribers.
	/// </summary>
	public void Shutdown() {
		GameAnalytics.Finish();
		UnsetPlayer();
		events.Shutdown();
	}

	/// <summary>
	/// Starts a new game by replacing all entities with the defaultCore configuration and binding
	/// its PlayerData. It then adds a new Features entity with the setByDefault versions applied,
	/// plus AnalyticsData, a configured Tutorial and EventsData. Each hero gets its skills reset
	/// and default items added.
	/// </summary>
	public void SetDefaultEntities() {
		entities.Clear();
		List<EntityConfiguration> creationConfList;
		Factory.LoadEntityConfigurationList(out creationConfList, "defaultCore");
		foreach(var conf in creationConfList)
			entities.Add(Factory.CreateEntityByConfiguration(conf));
		
		SetPlayer(entities.Get<PlayerData>());

		features = new Features();
		SetFeatures(features);
		entities.Add (features);
		app.conf.features.versions.ForEach(v => {
			if (v.setByDefault)
				features.SetFeatureVersion (v);
		});

		analytics = new AnalyticsData();
		entities.Add(analytics);
		tutorial = new Tutorial();
		tutorial.Configure(app.conf.tutorial);
		entities.Add (tutorial);
		foreach (Hero hero in heroes) {
			hero.ResetSkills();
			ItemStateCalculator.AddDefaulItems(hero.refId, this);
		}
		eventsData = new EventsData();
		entities.Add(eventsData);
	}

	/// <summary>
	/// Does nothing without a tutorial. Otherwise it removes the tutorial, marks the core save
	/// dirty and reports completion to social, analytics and ad handlers.
	/// </summary>
	public void RemoveTutorial(){
		if (isTutorial) {
			entities.Remove(tutorial);
			tutorial = null;
			app.saveFlags.Set(SaveManager.SaveType.Core);
			app.socialHandler.ReportTutorialFinished(false);
			GameAnalytics.Log_TUTORIAL_COMPLETED();
			AAds.Tapjoy.ActionComplete(AJavaTools.Properties.GetProperty("TAPJOY_PPA_TUTORIAL_COMPLETE", null));
			PlayHavenHandler.SetTutorialFinishedInThisSession();
			TapjoyHandler.ActionComplete();
		}
	}
	/// <summary>
	/// Both currency handlers only mark the core save dirty; the values are ignored.
	/// </summary>
	public void Handle_HardChanged(int oldValue, int newValue) {
		app.saveFlags.Set(SaveManager.SaveType.Core);
	}
	public void Handle_SoftChanged(int oldValue, int newValue) {
		app.saveFlags.Set(SaveManager.SaveType.Core);
	}
	/// <summary>
	/// Subscribes the dirty-save handlers. UnsetPlayer removes them; without it, a previously bound
	/// player keeps calling these handlers.
	/// </summary>
	private void SetPlayer(PlayerData player_) {
		player = player_;
		player.OnHardChanged+=Handle_HardChanged;
		player.OnSoftChanged+=Handle_SoftChanged;
	}
	private void UnsetPlayer () {
		if (null != player) {
			player.OnHardChanged-=Handle_HardChanged;
			player.OnSoftChanged-=Handle_SoftChanged;
		}
	}
	private void SetFeatures(Features features_) {
		features = features_;
	}

	/// <summary>
	/// Brings stored data up to the configured feature versions, creating a Features entity if none
	/// exists. A deprecated abilitiesTree resets every hero's skills. A deprecated
	/// resetMysteryBoxAttempts removes boxes with no free purchases and zeroes the purchase count
	/// on the rest. Each step records the new version and marks the save dirty.
	/// </summary>
	public void CheckFeatureVersions() {
		if(features == null) {
			features = new Features ();
			entities.Add(features);
			app.saveFlags.Set(SaveManager.SaveType.Core);
		}

		heroAbilitiesVersionDeprecated = features.IsVersionDeprecated("abilitiesTree", app.conf.features.versions);
		if (heroAbilitiesVersionDeprecated) {
			foreach (Hero hero in heroes)
				hero.ResetSkills();
			features.SetFeatureVersionByName ("abilitiesTree", app.conf.features.versions);
			app.saveFlags.Set(SaveManager.SaveType.Core);
		}

		bool isMysteryBoxVersionDeprecated = features.IsVersionDeprecated("resetMysteryBoxAttempts", app.conf.features.versions);
		if (isMysteryBoxVersionDeprecated) {
			// Copies the filter into a list first so boxes can be removed from the entities inside
			// the loop.
			List<Box> boxesList = new List<Box>(boxes.Get());
			foreach (Box box in boxesList) {
				if (box.freePurchases == 0)
					entities.Remove(box);
				else
					box.purchaseCount = 0;
			}
			features.SetFeatureVersionByName("resetMysteryBoxAttempts", app.conf.features.versions);
			app.saveFlags.Set(SaveManager.SaveType.Core);
		}
	}

	/// <summary>
	/// Subtracts by adding the negated amount; only rune currency is logged as a sink.
	/// </summary>
	public void RemoveCurrencyWithAnalytics(int amount, string currenycId, GameAnalytics.SINK sinkType, string param)
	{
		player.AddCurrency(-1 * amount, currenycId);
		if (currenycId == "currency_rune") {
			GameAnalytics.Log_CURRENCY_SINK(sinkType, GameAnalytics.MONEY.RUNE, amount, param);
		}
	}

	/// <summary>
	/// Rune and evolution currencies are logged as faucets under their own money types; other
	/// currencies are only added.
	/// </summary>
	public void AddCurrencyWithAnalytics(int amount, string currenycId, GameAnalytics.FAUCET faucetType, string param)
	{
		player.AddCurrency(amount, currenycId);
		if (currenycId == "currency_rune") {
			GameAnalytics.Log_CURRENCY_FAUCET(faucetType, GameAnalytics.MONEY.RUNE, amount, param);
		}
		if (currenycId == "currency_evolution") {
			GameAnalytics.Log_CURRENCY_FAUCET(faucetType, GameAnalytics.MONEY.SHARDS, amount, param);
		}
	}


	public Hero GetHeroById(string heroId) {
		return heroes.FirstOrDefault(h => h.refId == heroId);
	}
	public bool IsThereHeroInPartyById(string heroId) {
		return (null != heroesInParty.FirstOrDefault(h => h.refId == heroId));
	}
	public bool IsThereHeroById(string heroId) {
		return (null != GetHeroById(heroId));
	}
	/// <summary>
	/// False when the pack id is unknown or its hero is not owned.
	/// </summary>
	public bool IsThereHero(string heroPackId) {
		HeroPackRef pack = Reference.Find<HeroPackRef>(heroPackId);
		return (pack != null && IsThereHeroById(pack.heroRef));
	}
	/// <summary>
	/// Returns null when a hero with the pack's hero refId already exists. Otherwise the new hero
	/// starts at the pack level with level - 1 bonus skill points and the pack items. With
	/// assignHero it takes the first free party slot from -1 down to -4; if all four are taken, the
	/// slot stays as constructed. Outside the tutorial the UI hero list is refreshed, and the
	/// Heroes, Packs and Skills screens switch to the new hero's inventory.
	/// </summary>
	public Hero AddHero(HeroPackRef packRef, bool assignHero){
		if (IsThereHeroById(packRef.heroRef))
			return null;
		Hero newHero = new Hero();
		newHero.refId = packRef.heroRef;
		newHero.level = GetLevelForPack(packRef);
		newHero.bonusSkillPoints = newHero.level - 1;
		EquipItems(packRef, newHero);
		entities.Add(newHero);
		RecalculatePartyLevel();
		app.socialHandler.ReportBuyHero(newHero.refId, false);
		app.socialHandler.ReportHeroLevel(newHero.level, false);
		if (assignHero) {
			for (int i = -1; i >= -4; --i) {
				if (!GetHeroesInPartySlotDictionary().ContainsKey(i)) {
					newHero.slot = i;
					GameAnalytics.Log_HERO_ADDED(newHero.refId);
					break;
				}
			}
		}

		GameAnalytics.LogKontagent_LEVEL_UP_COMPLETED(newHero);
		new SkillsTreeCalculator(newHero).Reset();

		if (app.uiCtx.started && !app.coreCtx.isTutorial) {
			app.uiCtx.sharedBackground.heroesButton.RefreshHeroesList();
			if (app.uiCtx.currentScreen.Name() == "Heroes" || app.uiCtx.currentScreen.Name() == "Packs" || app.uiCtx.currentScreen.Name() == "Skills")
				app.uiCtx.SwitchScreenTo("Inventory", newHero);
		}
		return newHero;
	}
	/// <summary>
	/// Maps each slot to the owner's equipped item. Dictionary.Add throws if two equipped items of
	/// that owner share a slot.
	/// </summary>
	public Dictionary<ItemSlot, IEquippable> EquipedItems(string ownerId){
		Dictionary<ItemSlot, IEquippable> equipedItems = new Dictionary<ItemSlot, IEquippable>();

		foreach (Item item in itemsPutOn) {
			if (item.ownerId == ownerId)
				equipedItems.Add(item.slot, item);
		}
		foreach (RunicItem item in runicItemsPutOn) {
			if (item.ownerId == ownerId)
				equipedItems.Add(item.slot, item);
		}
		return equipedItems;
	}

	public Item GetItemByID(string refID) {
		return items.Get().FirstOrDefault (i => i.refId == refID);
	}

	/** special version with out entityId*/
	public IEquippable AddItemToInventory(string refId, bool isNew) {
		return AddItemToInventory(refId, "UNDEF",isNew);
	}
	public IEquippable AddItemToInventory(string refId, string entityId, bool isNew) {
		return AddItemToInventory(Reference.FindIItemRef(refId), entityId, isNew);
	}

	/// <summary>
	/// Creates a RunicItem or an Item depending on the reference. The entity id is entityId + "_" +
	/// the ref id, for example "UNDEF_abc". The item has no owner, sits in the inventory slot and
	/// is added to the entities. A null reference adds nothing and returns null.
	/// </summary>
	public IEquippable AddItemToInventory(IItemRef ref_, string entityId, bool isNew) {
	IEquippable newItem = null;
		if (ref_ != null) {
			Entity itemEntity;

			if (ref_.IsRunic()) {
				RunicItem runicItem = new RunicItem();
				itemEntity = runicItem;
				newItem = runicItem;
			}
			else {
				Item item = new Item();
				itemEntity = item;
				newItem = item;
			}

			itemEntity.id = entityId + "_" + ref_.GetId();
			newItem.refId = ref_.GetId();
			// This setting shouldn't presumably be needed because in common case
			// an item will be put on the some character but at that moment it's
			//still in the inventory, thus it'd be improper to set ownerId for it yet
			newItem.ownerId = string.Empty;
			newItem.slot = ItemSlot.INVENTORY;
			newItem.isNew = isNew;

			entities.Add(itemEntity);
		}
		return newItem;
	}
	/// <summary>
	/// Scales each pack item to the unlocked item level unless the pack is NOT_DUMMY or VGP. It
	/// then creates one item per ref owned by the hero and equips it only when CanEquipItem allows.
	/// Every item is added to the entities, equipped or not.
	/// </summary>
	public void EquipItems(HeroPackRef packRef, Hero newHero) {
		List<ItemRef> itemScaledRefs = new List<ItemRef> ();
		packRef.itemRefs.ForEach(itemRef => {
			ItemRef scaledItemRef = itemRef;
			if (HeroPackRef.PackRarity.NOT_DUMMY != packRef.rarity
				&& packRef.rarity != HeroPackRef.PackRarity.VGP) {
				scaledItemRef = GetScaledItemRef(itemRef, app.uiCtx.itemUnlockedLevel);
			}
			itemScaledRefs.Add(scaledItemRef);
		});
		itemScaledRefs.ForEach(delegate (ItemRef itemScaledRef) {
			Item newEquipment = new Item();
			newEquipment.refId = itemScaledRef.id;
			newEquipment.ownerId = newHero.refId;
			if(ItemStateCalculator.CanEquipItem(itemScaledRef, newHero.GetReference())) {
				ItemStateCalculator.EquipItem(newEquipment, newHero.GetReference(), this);
			}
			entities.Add(newEquipment);
		});
	}

	/// <summary>
	/// Static counterpart of the instance GetItemByID: returns the first item with the refId, or
	/// null.
	/// </summary>
	public static Item GetItemByID(CoreContext coreCtx, string refID) {
		foreach (Item item in coreCtx.items) {
			if (item.refId == refID)
				return item;
		}
		return null;
	}

	public void AddDailyBonusNotifications(List<GameNotifications.LocalNotification> notifications) {
		DailyBonusHandler.AddDailyBonusNotifications(this, notifications);
	}

	/// <summary>
	/// Adds one local notification for each hero still training, scheduled after its remaining
	/// time, with the hero's name formatted into the localized text.
	/// </summary>
	public void AddHeroNotifications(List<GameNotifications.LocalNotification> notifications) {
		string alertBody = Zenmetor.Localization.Strings.GetString ("IDS_LN_HERO_TRAINING_COMPLETED");
		heroes.Get().ForEach(h =>{
			HeroTrainingState state = new HeroTrainingState (h, app);
			state.Update ();
			if (state.GetState() == HeroTrainingState.State.TRAINING) {
				notifications.Add (new GameNotifications.LocalNotification (state.timeLeft, 
				                                                            string.Format (alertBody, h.GetReference ().name), LocalNotificationType.HERO));
			}
		});
	}

	/// <summary>
	/// Replaces the current state with loaded entities. The player handlers are detached and the
	/// single-instance references set to null first, which the first-found checks below rely on.
	/// Entities of other types are dropped. Always returns true.
	/// </summary>
	public bool ConfigurationEntities(List<Entity> entities_){
		entities.Clear();
		UnsetPlayer();
		player = null;
		tutorial = null;
		analytics = null;
		features = null;
		eventsData = null;

		// Only the first PlayerData, Tutorial, AnalyticsData, Features and EventsData are taken;
		// later duplicates are dropped. Heroes whose refId has no ClassHeroRef are dropped as
		// well. Everything is cleared first, so a load retried from a backup takes that file's
		// entities.
		entities_.ForEach(e => {
			Hero hero = e as Hero;
			Item item = e as Item;
			RunicItem runicItem = e as RunicItem;
			PlayerData player_ = e as PlayerData;
			Tutorial tutorial_ = e as Tutorial;
			AnalyticsData analytics_ = e as AnalyticsData;
			Features features_ = e as Features;
			Box box_ = e as Box;
			EventsData eventsData_ = e as EventsData;
		
			if (hero != null && Reference.Find<ClassHeroRef>(hero.refId) != null){
				entities.Add(hero);
			}
			if (item != null){
				entities.Add(item);
			}
			if (runicItem != null){
				entities.Add(runicItem);
			}

			if (box_ != null){
				entities.Add(box_);
			}

			if (player_ != null && player == null) {
				entities.Add(player_);
				SetPlayer(player_);
			}
			if (tutorial_ != null && tutorial == null) {
				entities.Add(tutorial_);
				tutorial = tutorial_;
				tutorial.BindConfiguration(app.conf.tutorial);
			}
			if (analytics_ != null && analytics == null ) {
				entities.Add(analytics_);
				analytics = analytics_;
				analytics_.HandleDeserialization();
			}

			if(features_ != null && features == null) {
				entities.Add(features_);
				SetFeatures(features_);
			}

			if(eventsData_ != null && eventsData == null) {
				eventsData = eventsData_;
				entities.Add(eventsData);
			}
		});


		// Ensures an EventsData entity exists after every load.
		if (null == eventsData) {
			eventsData = new EventsData();
			entities.Add(eventsData);
		}
		Hero.TryReturnChangedHero (this);
		CheckFeatureVersions ();

		return true; 
	}

	/// <summary>
	/// Moves to the next rate-me mission index, so the dialog waits for that mission to complete.
	/// </summary>
	public void RateMeRemind() {
		GameAnalytics.Log_RATE_ME_DENIED();
		player.rateMeMissionNumber ++;
		app.saveFlags.Set(SaveManager.SaveType.Core);
	}

	/// <summary>
	/// Setting the index to the list length makes OpenRateMeDlg return false from then on.
	/// </summary>
	public void RateMeStop() {
		GameAnalytics.Log_RATE_ME_CANCEL();

		player.rateMeMissionNumber = app.conf.player.rateMeMissionIds.Count;
		app.saveFlags.Set(SaveManager.SaveType.Core);
	}

	public void RateMe() {
		GameAnalytics.Log_RATE_ME_TAP();
		Application.OpenURL(AJavaTools.Internet.GetGameURL());
		if(AJavaTools.Properties.IsBuildGoogle()){
			GWalletHelper.AddCurrency(5,"CREDIT_IN_GAME_AWARD","Inentivized Rate Me");
			AJavaTools.UI.ShowToast("5 Zenmetor Credits have been awarded !!!");
		}

		RateMeStop();
	}

	/// <summary>
	/// True only when the index is inside rateMeMissionIds and the mission it points to exists and
	/// is completed.
	/// </summary>
	public bool OpenRateMeDlg() {
		if(player.rateMeMissionNumber<app.conf.player.rateMeMissionIds.Count)
		{
			Mission currentRateMeMission = missionManager.GetMissionById(app.conf.player.rateMeMissionIds[player.rateMeMissionNumber]);
			return currentRateMeMission != null && currentRateMeMission.isCompleted;
		}

		return false;
	}

	/// <summary>
	/// Returns the speed-up tier priced 0, or null if none exists; set by CacheSpeedUp.
	/// </summary>
	public SpeedupRef GetFreeSpeedup(){
		return _freeSpeedUp;
	}

	public SpeedupRef GetSpeedupRef(TimeSpan time){
		return GetSpeedupRef((float)time.TotalSeconds);
	}

	/// <summary>
	/// Tiers are sorted by seconds, largest first, so this returns the largest paid tier whose
	/// threshold the time reaches. For example, with tiers at 3600 and 60 seconds and 90 seconds
	/// left, it picks the 60 tier. It returns null below every paid threshold.
	/// </summary>
	private SpeedupRef GetSpeedupRef(float seconds){
		foreach (SpeedupRef speedUp in _speedUpRefs) {
			if(seconds >= speedUp.seconds && speedUp.price != 0){
				return speedUp;
			}
		}
		return null;
	}

	public int CalculateFinishNowPrice(TimeSpan timeLeft){
		return CalculateFinishNowPrice((float)timeLeft.TotalSeconds);
	}

	/// <summary>
	/// Falls back to a price of 1 when no paid tier applies.
	/// </summary>
	public int CalculateFinishNowPrice(float seconds){
		SpeedupRef speedUp = GetSpeedupRef(seconds);
		if(speedUp == null){
			return 1;
		}
		return speedUp.price;
	}

	/// <summary>
	/// Sorts the tiers before any price lookup, since CalculateFinishNowPrice below depends on that
	/// order. It then builds cumulative finish-now prices: index 0 is 0 and index i adds the price
	/// for heroLevelRefs[i].timeSec. For example, prices 2 and 5 for entries 1 and 2 give [0, 2,
	/// 7].
	/// </summary>
	private void CacheSpeedUp(){
		_speedUpRefs = Reference.GetList<SpeedupRef>();
		_speedUpRefs.Sort((a, b) => b.seconds - a.seconds);
		_freeSpeedUp = _speedUpRefs.Find(a => a.price == 0);

		_generalSpeedUpTrainingCost = new List<int>(Reference.cache.heroLevelRefs.Count);
		int cumulativeCost = 0;
		_generalSpeedUpTrainingCost.Add(cumulativeCost);
		for( int i=1; i<Reference.cache.heroLevelRefs.Count; ++i ) {
			cumulativeCost = cumulativeCost + CalculateFinishNowPrice((float)Reference.cache.heroLevelRefs[i].timeSec);
			_generalSpeedUpTrainingCost.Add(cumulativeCost);
		}
	}

	/// <summary>
	/// Indexed [rarity][first step][range length - 1] and filled once by CacheUpgradePrices.
	/// </summary>
	private List<List<List<UpgradePrice>>> _upgradePricesCache;
	/// <summary>
	/// Cumulative finish-now cost per hero level index, built by CacheSpeedUp.
	/// </summary>
	private List<int> _generalSpeedUpTrainingCost;
	/// <summary>
	/// Summed cost of a range of upgrade steps: the soft price total plus an amount for each other
	/// currency.
	/// </summary>
	public class UpgradePrice {
		public int sumSoftPrice;
		public Dictionary<CurrencyRef, int> currencies = new Dictionary<CurrencyRef, int>();
		
		/// <summary>
		/// Adds to an existing amount, or starts the entry at increaser.
		/// </summary>
		public void AddCurrency(CurrencyRef currencyRef, int increaser) {
			if (currencies.ContainsKey(currencyRef))
				currencies[currencyRef] += increaser;
			else
				currencies[currencyRef] = increaser;
		}

		public void AddCurrency(PlayerData.Currency currency) {
			AddCurrency(currency.GetCurrencyReference(), currency.amount);
		}

		public int CurrencyAmount(CurrencyRef currencyRef) {
			if (currencies.ContainsKey(currencyRef))
				return currencies[currencyRef];
			return 0;
		}
		
		public override string ToString() {
			string result = "soft: " + sumSoftPrice + ". ";
			foreach (var current in currencies)
				result += current.Key.name + ": " + current.Value + ". ";
			return result;
		}
		
		/// <summary>
		/// Compares only the currencies dictionary and ignores sumSoftPrice. True when a has at
		/// least b's amount for every currency in b, so it is true when b has none.
		/// </summary>
		public static bool operator > (UpgradePrice a, UpgradePrice b) {
			bool result = true;
			foreach (var current in b.currencies) {
				if (current.Value > a.CurrencyAmount(current.Key))
					result = false;
			}
			return result;
		}
		
		/// <summary>
		/// Exact negation of the &gt; operator: true when a falls short of b in any currency of b.
		/// </summary>
		public static bool operator < (UpgradePrice a, UpgradePrice b) {
			bool result = false;
			foreach (var current in b.currencies) {
				if (current.Value > a.CurrencyAmount(current.Key))
					result = true;
			}
			return result;
		}
	}
	
	private SpeedupRef _freeSpeedUp;
	/// <summary>
	/// Kept sorted largest seconds first, which GetSpeedupRef relies on.
	/// </summary>
	private List<SpeedupRef> _speedUpRefs;
}
