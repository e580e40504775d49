/*
 * Runs the UI and store context. LoadStore reads the shop config, and Initialize then copies shop
 * prices onto item references, finds the UI camera and caches the screens by name. Because
 * CacheItemsPricesToRefs reads shopConfig, a store must already be loaded when Initialize runs.
 * StartUp loads the store again for its profile and builds an action sequence. That sequence loads
 * the "gui" scene, builds the shared background, starts processes, opens the requested screen and
 * then offers dialogs, raising progress and isDone as it goes. Screens change through
 * SwitchScreenTo, and Shutdown undoes StartUp.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class UIContext : Context, IShopConfigProvider, IContextAsyncOperation
{
	public static Color HCColour = new Color(0.3359375f, 0.6953125f, 0.6953125f);
	public static Color SCColour = Color.white;
	public static int UI_LAYER_ID = 11;
	public static int UI_DISABLE_LAYER_ID = 19;

	/// <summary>
	/// Names offered as tab buttons. Initialize fills it with the skills, inventory and store
	/// screen names, in that order.
	/// </summary>
	private List<string> _avialableScreens = new List<string>();
	/// <summary>
	/// Every screen, keyed by its Name(). It is filled once in Initialize and read by GetScreen and
	/// SwitchScreenTo.
	/// </summary>
	private Dictionary<string, UIScreen> _screensCache = new Dictionary<string, UIScreen>();
	private ShopConfig _shopConfig;
	private UIContextStartUpProfile _currentStartUpProfile;

	private Transform _uiCamera;

	public bool backToMap;

	private GameObject _topBar;
	private GameObject _onMapButtonsBar;
	private GameObject _onMapStarsCounter;

	private ItemShopItem _featuredItem;
	/// <summary>
	/// Set once GetFeaturedItem has tried to restore the saved featured id, so that restore runs at
	/// most once per context.
	/// </summary>
	private bool _featuredItemInitialized;

	/// <summary>
	/// Scans the group's references in order and returns the first item that is a T with a matching
	/// id. Items of other types are skipped, and null is returned when nothing matches.
	/// </summary>
	public T FindShopItem<T>(string id, ShopGroup group) where T : ShopConfigItem
	{
		var storeGroup = shopConfig.groups[(int) group];
		foreach (var saleItem in storeGroup.itemRefs)
		{
			var item = saleItem.item as T;
			if (item != null && item.id == id)
			{
				return item;
			}
		}
		return null;
	}

	/// <summary>
	/// Filled from the start-up profile and cleared on Shutdown. While it is non-empty, the dialog
	/// chain at the end of StartUp is skipped.
	/// </summary>
	private string _specialDiscountHeroRefID = string.Empty;

	public bool debug
	{
		// Reads false until a start-up profile has been stored by StartUp.
		get { return (_currentStartUpProfile == null ? false : _currentStartUpProfile.debugStore); }
	}

	public override Camera mainCamera
	{
		get { return _uiCamera != null ? _uiCamera.camera : null; }
	}

	/// <summary>
	/// Returns early when the bar is already in the requested state, so repeated calls are
	/// harmless. Showing instantiates the prefab under the UI camera at local origin. Hiding
	/// destroys it and nulls the field so the next show rebuilds it.
	/// </summary>
	public void ShowTopBar(bool show)
	{
		if ((show && null != _topBar) || (!show && null == _topBar))
			return;

		if (show)
		{
			_topBar = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "TopBar");
			_topBar.GetComponent<TopBar>().Init(app);
			_topBar.transform.parent = _uiCamera;
			_topBar.transform.localPosition = Vector3.zero;
		}
		else
		{
			Destroy(_topBar);
			_topBar = null;
		}
	}

	public GameObject topBar
	{
		get { return _topBar; }
	}

	/// <summary>
	/// Works like ShowTopBar, except the bar's Init receives this context rather than app.
	/// </summary>
	public void ShowOnMapButtonsBar(bool show)
	{
		if ((show && null != _onMapButtonsBar) || (!show && null == _onMapButtonsBar))
			return;

		if (show)
		{
			_onMapButtonsBar = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "OnMapButtonsBar");
			_onMapButtonsBar.GetComponent<OnMapButtonsBar>().Init(this);
			_onMapButtonsBar.transform.parent = _uiCamera;
			_onMapButtonsBar.transform.localPosition = Vector3.zero;
		}
		else
		{
			Destroy(_onMapButtonsBar);
			_onMapButtonsBar = null;
		}
	}

	/// <summary>
	/// Calls GetComponent on _onMapButtonsBar directly, so the bar must be shown first.
	/// </summary>
	public void UpdateButtonsBarState()
	{
		var theButtonsBar = _onMapButtonsBar.GetComponent<OnMapButtonsBar>();
		theButtonsBar.UpdateSalesState();
		theButtonsBar.UpdateSkillsPointCounter();
	}

	public OnMapButtonsBar onMapButtonsBar
	{
		get { return _onMapButtonsBar.GetComponent<OnMapButtonsBar>(); }
	}

	/// <summary>
	/// Works like ShowTopBar for the stars counter prefab.
	/// </summary>
	public void ShowOnMapStarsCounter(bool show)
	{
		if ((show && null != _onMapStarsCounter) || (!show && null == _onMapStarsCounter))
			return;

		if (show)
		{
			_onMapStarsCounter = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "OnMapStarsCounter");
			_onMapStarsCounter.GetComponent<OnMapStarsCounter>().Initialize(app);
			_onMapStarsCounter.transform.parent = _uiCamera;
			_onMapStarsCounter.transform.localPosition = Vector3.zero;
		}
		else
		{
			Destroy(_onMapStarsCounter);
			_onMapStarsCounter = null;
		}
	}

	public void TEMP_UnloadOnMapAtlasTexture()
	{
		UnityEngine.Object texture = Resources.LoadAssetAtPath("Assets/SpriteAtlases/UIOnMap.png", typeof(Texture2D));
		Resources.UnloadAsset(texture);
	}

	/// <summary>
	/// Picks a new featured item and stores its id in analytics, flagging a Core save. The
	/// candidates are the featured entries of ItemsOnSale. It keeps only those whose ItemRef level
	/// equals itemUnlockedLevel and that at least one hero can equip, then filters them by the
	/// rotation and ownership rules below and picks one at random. Whenever no candidate is left,
	/// the stored id is cleared and null is returned.
	/// </summary>
	private ItemShopItem GenerateFeaturedItem()
	{
		List<ItemShopItem> featuredItems = new List<ItemShopItem>();

		ShopConfigGroup group = shopConfig.groups[(int) ShopGroup.ItemsOnSale];
		foreach (ShopConfigGroup.Reference itemRef in group.itemRefs)
		{
			ItemShopItem item = itemRef.item as ItemShopItem;
			if (item.featured)
				featuredItems.Add(item);
		}

		if (featuredItems.Count == 0)
		{
			app.coreCtx.analytics.currentFeaturedItem = String.Empty;
			app.saveFlags.Set(SaveManager.SaveType.Core);
			return null;
		}

		featuredItems.RemoveAll(shopItem => Reference.Find<ItemRef>(shopItem.id).level != itemUnlockedLevel);
		featuredItems.RemoveAll(shopItem =>
								{
									bool isPossibleToEquip = false;
									ItemRef theItemRef = Reference.Find<ItemRef>(shopItem.id);
									foreach (Hero hero in app.coreCtx.heroes)
									{
										if (hero.CanEquipItem(theItemRef.typeRef))
											isPossibleToEquip = true;
									}
									return !isPossibleToEquip;
								});

		// Rotation through the used ids. With 3 candidates and 1 used id, used ones are dropped.
		// With 3 or more used ids the list is cleared instead, all 3 stay, and a new cycle starts.
		if (app.coreCtx.analytics.usedFeaturedItemsIDs.Count < featuredItems.Count)
			featuredItems.RemoveAll(shopItem => app.coreCtx.analytics.usedFeaturedItemsIDs.Contains(shopItem.id));
		else
			app.coreCtx.analytics.usedFeaturedItemsIDs.Clear();

		// Unowned items are preferred. Owned ones are dropped only if at least one candidate
		// remains unowned, otherwise owned items stay eligible.
		List<ItemShopItem> unownedItems = new List<ItemShopItem>(featuredItems);
		unownedItems.RemoveAll(shopItem => app.coreCtx.GetItemByID(shopItem.id) != null);
		if (unownedItems.Count > 0)
			featuredItems.RemoveAll(shopItem => app.coreCtx.GetItemByID(shopItem.id) != null);

		if (featuredItems.Count > 0)
		{
			// Random.Range with ints excludes the upper bound, so the index is 0 to Count-1.
			int rnd = UnityEngine.Random.Range(0, featuredItems.Count);
			ItemShopItem newFeaturedItem = featuredItems[rnd];

			app.coreCtx.analytics.usedFeaturedItemsIDs.Add(newFeaturedItem.id);
			app.coreCtx.analytics.currentFeaturedItem = newFeaturedItem.id;
			app.saveFlags.Set(SaveManager.SaveType.Core);
			
			return featuredItems[rnd];
		}
		else
		{
			app.coreCtx.analytics.currentFeaturedItem = String.Empty;
			app.saveFlags.Set(SaveManager.SaveType.Core);
			return null;
		}
	}

	/// <summary>
	/// Returns null while the feature is off. On the first call with a saved id, the id is reused
	/// if it is still a featured ItemsOnSale entry, so the same item survives a restart; otherwise
	/// a new one is generated. After that the cached item is returned until it is reset. While
	/// generation keeps returning null, every call generates again.
	/// </summary>
	public ItemShopItem GetFeaturedItem()
	{
		if (!app.conf.featuredItemEnabled)
			return null;

		if (!_featuredItemInitialized && app.coreCtx.analytics.currentFeaturedItem != String.Empty)
		{
			_featuredItemInitialized = true;

			ShopConfigGroup group = shopConfig.groups[(int)ShopGroup.ItemsOnSale];
			foreach (ShopConfigGroup.Reference itemRef in group.itemRefs)
			{
				ItemShopItem item = itemRef.item as ItemShopItem;
				if (item.id == app.coreCtx.analytics.currentFeaturedItem && item.featured)
				{
					_featuredItem = item;
					return _featuredItem;
				}
			}
			_featuredItem = GenerateFeaturedItem();
		}
		else if (_featuredItem == null)
		{
			_featuredItem = GenerateFeaturedItem();
		}

		return _featuredItem;		
	}

	/// <summary>
	/// The next GetFeaturedItem generates a fresh item. _featuredItemInitialized stays set, so the
	/// saved id is not restored again.
	/// </summary>
	public void ResetFeaturedItem()
	{
		_featuredItem = null;
	}

	public UIScreen currentScreen
	{
		get { return _currentScreen; }
	}

	public ShopConfig shopConfig
	{
		get { return _shopConfig; }
	}

	public SharedBackground sharedBackground
	{
		get { return _sharedBackground; }
		private set { }
	}

	/// <summary>
	/// The setter pushes the hero to the current screen and the heroes button, so both
	/// _currentScreen and _sharedBackground must exist when it is set.
	/// </summary>
	public Hero currentHero
	{
		get { return _currentHero; }
		set
		{
			_currentHero = value;
			_currentScreen.SetCurrentHero(value);
			_sharedBackground.heroesButton.selectedHero = value;
		}
	}

	public bool heroesListBeenRolled;
	/// <summary>
	/// Subscribed to heroesButton.HeroSelected during StartUp, so picking a hero on the background
	/// goes through the currentHero setter.
	/// </summary>
	private void SetCurrentHero(Hero hero)
	{
		currentHero = hero;
	}

	public IList<string> GetToScreenButtonsNames()
	{
		return _avialableScreens.AsReadOnly();
	}

	/// <summary>
	/// Returns null for a name that is not cached.
	/// </summary>
	public UIScreen GetScreen(string screenName)
	{
		UIScreen screen = null;
		if (_screensCache.TryGetValue(screenName, out screen))
		{
			return screen;
		}
		return null;
	}

	/// <summary>
	/// Returns the first cached screen of type T met while enumerating the dictionary, or null.
	/// </summary>
	public T GetScreen<T>() where T : UIScreen
	{
		foreach (var screen in _screensCache)
		{
			if (screen.Value is T)
			{
				return screen.Value as T;
			}
		}
		return null;
	}

	public string specialDiscountHeroRefID
	{
		get { return _specialDiscountHeroRefID; }
		private set { _specialDiscountHeroRefID = value; }
	}

	/// <summary>
	/// Initialize sets it equal to itemUnlockedLevel, and nothing else in this class changes it.
	/// </summary>
	public int previousItemUnlockedLevel { get; set; }
	private int _itemUnockedLevel = 1;
	/// <summary>
	/// A raise also drops the featured item. Generation keeps only items at exactly this level, so
	/// the next GetFeaturedItem picks one for the new level.
	/// </summary>
	public int itemUnlockedLevel
	{
		get { return _itemUnockedLevel; }
		set
		{
			// Не уменьшаем значение.
			if (_itemUnockedLevel < value)
			{
				_itemUnockedLevel = value;
				ResetFeaturedItem();
			}
		}
	}

	public bool debugStore;

	bool _loadingFinished;
	/// <summary>
	/// isDone and progress are polled while the StartUp sequence runs. Progress rises by 0.1 in
	/// five steps, so it tops out near 0.5 rather than 1.
	/// </summary>
	public bool isDone
	{
		get { return _loadingFinished; }
	}

	private ResourceLocker _locker;

	float _loadingProgress;
	public float progress
	{
		get { return _loadingProgress; }
	}

	/// <summary>
	/// In debug mode only storeDebug is read. Otherwise the store is read, then storeOverride is
	/// applied through Override when that data is not null. In both cases the first item of the
	/// Config group is kept as the config item, so that group must hold at least one entry.
	/// </summary>
	public void LoadStore(bool debug)
	{
		if (debug)
		{
			byte[] gzipData = AssetBundlesUtils.LoadXmlTextBytes(App.configsPath, "storeDebug");
			var stream = new MemoryStream(gzipData, false);
			_shopConfig = ShopConfig.Load(stream);
			stream.Close();
		}
		else
		{
			byte[] gzipData = AssetBundlesUtils.LoadXmlTextBytes(App.configsPath, "store");
			var stream = new MemoryStream(gzipData, false);
			_shopConfig = ShopConfig.Load(stream);
			stream.Close();

			byte[] gzipDataOverride = AssetBundlesUtils.LoadXmlTextBytes(App.configsPath, "storeOverride");
			if (gzipDataOverride != null)
			{
				var streamOverride = new MemoryStream(gzipDataOverride, false);
				ShopOverride shopOverride = ShopOverride.Load(streamOverride);
				streamOverride.Close();

				_shopConfig = _shopConfig.Override(shopOverride);
			}
			else
			{
			}
		}

		var group = shopConfig.groups[(int)ShopGroup.Config];
		_configItem = group.itemRefs[0].item as ConfigShopItem;
	}

	/// <summary>
	/// Copies each sale item's price and currency onto its ItemRef, so code that reads references
	/// sees the shop's values.
	/// </summary>
	private void CacheItemsPricesToRefs()
	{
		ShopConfigGroup group = shopConfig.groups[(int)ShopGroup.ItemsOnSale];
		foreach (ShopConfigGroup.Reference itemRef in group.itemRefs)
		{
			ItemShopItem item = itemRef.item as ItemShopItem;
			ItemRef theItemRef = Reference.Get<ItemRef>(item.id);
			theItemRef.priceShopOverride = item.price;
			theItemRef.currencyShopOverride = item.currency;
		}
	}

	public override string Name()
	{
		return "UI";
	}

	private ConfigShopItem _configItem;
	public ConfigShopItem GetConfigItem()
	{
		return _configItem;
	}

	public UIContext(App app) : base(app)
	{
	}

	public override void Initialize()
	{
		CacheItemsPricesToRefs();

		// The scene must hold an object named UICamera. All screens and bars are parented under
		// it.
		_uiCamera = GameObject.Find("UICamera").transform;

		var heroesGridScreen = new HeroesGridScreen(this);
		var packsScreen = new HeroPackScreen(this);
		var storeScreen = new ItemsStoreScreen(this);
		var inventoryScreen = new InventoryScreen(this);
		var skillsScreen = new SkillsTreeScreen(this);
		var fusingScreen = new FusingScreen(this);

		_screensCache[heroesGridScreen.Name()] = heroesGridScreen;
		_screensCache[packsScreen.Name()] = packsScreen;
		_screensCache[storeScreen.Name()] = storeScreen;
		_screensCache[inventoryScreen.Name()] = inventoryScreen;
		_screensCache[skillsScreen.Name()] = skillsScreen;
		_screensCache[fusingScreen.Name()] = fusingScreen;

		_avialableScreens.Add(skillsScreen.Name());
		_avialableScreens.Add(inventoryScreen.Name());
		_avialableScreens.Add(storeScreen.Name());

		// Frees assets that nothing references any more, once the screen objects above are built.
		Resources.UnloadUnusedAssets();

		// The setter only ever raises the value above its start of 1. Setting previous to match
		// means no level change is pending yet.
		itemUnlockedLevel = app.mapCtx.GetMaxUnlockedItemsLevel();
		previousItemUnlockedLevel = itemUnlockedLevel;
	}

	/// <summary>
	/// The _started guard makes repeat calls no-ops until Shutdown. inputData must be a
	/// UIContextStartUpProfile, because it is dereferenced without a null check.
	/// </summary>
	public override void StartUp(object inputData)
	{
		if (_started)
		{
			return;
		}
		_loadingFinished = false;
		_loadingProgress = 0;
		base.StartUp(inputData);

		Input.multiTouchEnabled = false;

		var startUpProfile = inputData as UIContextStartUpProfile;
		_currentStartUpProfile = startUpProfile;

		LoadStore(startUpProfile.debugStore);

		specialDiscountHeroRefID = startUpProfile.specialDiscountHeroRefID;

		// The steps below run in order, separated by ActionWait1Frame steps. The background must
		// exist before it is initialized, and both must exist before screens and heroes are set.
		var loadingSequence = new ActionSequence();
		loadingSequence.Add(new ActionCall(() => { PlayHavenHandler.StartPublisherContentRequestQueue(); }));
		loadingSequence.Add(new ActionLoadLevel("gui", this, ActionLoadLevel.WaitType.WAIT_SCENE, true));
		loadingSequence.Add(new ActionCall(() => { _loadingProgress += 0.1f; }));

		loadingSequence.Add(new ActionWait1Frame());
		loadingSequence.Add(new ActionCall(() =>
											{
												GameObject sharedBackground = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "SharedBackground");
                                                _sharedBackground = sharedBackground.GetComponent<SharedBackground>();
												_sharedBackground.transform.parent = _uiCamera;
												_sharedBackground.transform.localPosition = Vector3.zero;
												// Routes hero picks on the background into
												// currentHero.
												_sharedBackground.heroesButton.HeroSelected += SetCurrentHero;
											}));
		loadingSequence.Add(new ActionCall(() => { _loadingProgress += 0.1f; }));

		loadingSequence.Add(new ActionWait1Frame());
		loadingSequence.Add(new ActionCall(() =>
											{
												_sharedBackground.Init(this, _shopConfig);
												// Tab buttons switch screens by name through
												// OnTabButtonPressed.
												_sharedBackground.ScreenButtonPressed += OnTabButtonPressed;
												_sharedBackground.heroesButton.showHeroesList = false;
											}));
		loadingSequence.Add(new ActionCall(() => { _loadingProgress += 0.1f; }));

		loadingSequence.Add(new ActionWait1Frame());
		loadingSequence.Add(new ActionCall(() =>
											{
												app.socialHandler.SendProgress();
												StartProcesses();
											}));

		loadingSequence.Add(new ActionWait1Frame());

		// The screen is looked up now, while the sequence is built, and the later casts use this
		// same instance.
		UIScreen loadedScreen = GetScreen(startUpProfile.screenNameToStart);
		// Initializes the start screen without shutting it down, so SwitchScreenTo later finds it
		// initialized and starts it directly.
		loadingSequence.Add(new ActionLoadingScreen(loadedScreen, _uiCamera, this, false));
		loadingSequence.Add(new ActionCall(() => { _loadingProgress += 0.1f; }));

		loadingSequence.Add(new ActionWait1Frame());
		loadingSequence.Add(new ActionCall(() =>
										   {
												app.soundManager.PlayMusicByID("ShopMusic");
                                                ShowTopBar(true);
                                                // The switch comes after the top bar is shown, and
                                                // the hero choice below needs _currentScreen set by
                                                // this switch.
                                                SwitchScreenTo(startUpProfile.screenNameToStart);
                                           }));
		loadingSequence.Add(new ActionCall(() => { _loadingProgress += 0.1f; }));

		loadingSequence.Add(new ActionCall(() =>
										   {
											   // The Packs screen selects by class id itself. For
											   // other screens, the owned hero whose reference id
											   // matches is made current when one exists.
											   if (startUpProfile.screenNameToStart == "Packs")
											   {
												   HeroPackScreen packsScreenInstance = loadedScreen as HeroPackScreen;
												   packsScreenInstance.SetCurrentHero(startUpProfile.currentClassHeroId);
											   }
											   else
											   {
												   if (startUpProfile.screenNameToStart == "Inventory" && app.coreCtx.isTutorial)
												   {
													   InventoryScreen inventoryScreenInstance = loadedScreen as InventoryScreen;
													   inventoryScreenInstance.TerminatHeroesListShowing();
												   }

												   if (!String.IsNullOrEmpty(startUpProfile.currentClassHeroId))
												   {
													   List<Hero> heroes = app.coreCtx.heroes.Get();
													   Hero heroToEnable = heroes.Find(hero => (hero.GetReference().id == startUpProfile.currentClassHeroId));
													   if (heroToEnable != null)
													   {
														   currentHero = heroToEnable;
													   }
												   }

												   if (startUpProfile.screenNameToStart == "Inventory")
												   {
													   if (startUpProfile.currentInventorySlot != ItemSlotGUI.NONE)
													   {
														   InventoryScreen inventoryScreenInstance = loadedScreen as InventoryScreen;
														   inventoryScreenInstance.EnableGUISlot(startUpProfile.currentInventorySlot);
													   }
													   
													   // Once a hero has been chosen, the inventory's
													   // heroes list is stopped.
													   if (currentHero != null &&
														   !String.IsNullOrEmpty(startUpProfile.currentClassHeroId))
													   {
														   InventoryScreen inventoryScreenInstance = loadedScreen as InventoryScreen;
														   inventoryScreenInstance.TerminatHeroesListShowing();
													   }
													}
											   }
										   }));

		loadingSequence.Add(new ActionWait1Frame());
		// isDone turns true before the dialog step, so callers may proceed while dialogs open.
		loadingSequence.Add(new ActionCall(() => { _loadingFinished = true; }));
		loadingSequence.Add(new ActionCall(() =>
										   {
											   // The || chain short-circuits, so later dialogs are
											   // only tried while none has opened. For example, if
											   // RunicItemMessageDialog returns true, the three
											   // after it are never called.
											   if (string.IsNullOrEmpty(specialDiscountHeroRefID))
											   {
												   bool dialogOpen = false;
												   if (startUpProfile.openRunicInfo)
												   {
													   dialogOpen = true;
													   RunicItemInfoDialog.ShowDialog(app);
												   }

												   dialogOpen = dialogOpen || RunicItemMessageDialog.ShowDialog(app, this);
												   dialogOpen = dialogOpen || StoreUpgradeDialog.ShowDialog(app, this);
												   dialogOpen = dialogOpen || TimeToUpgradeDialog.ShowDialog(app, this);
												   dialogOpen = dialogOpen || ItemUpgradeReadyDialog.ShowDialog(app, this);
											   }

											   PlayHavenHandler.Handle_TutorialFinishedInThisSession();
											   PlayHavenHandler.Handle_ReturnedFromDungeon();
											   PlayHavenHandler.Handle_GameLaunch();
											   if (app.coreCtx.isTutorial && startUpProfile.screenNameToStart == "Packs" && startUpProfile.currentClassHeroId == "Ranger")
												   PlayHavenHandler.Handle_TutorialStoreEnter();
										   }));

		// The ResourceLocker component is added only when the quality settings keep UI textures
		// loaded.
		if (!app.quality.UnloadUITextures)
			loadingSequence.Add(new ActionCall(() => { _locker = app.gameObject.AddComponent<ResourceLocker>(); }));

		loadingSequence.Add(new ActionCall(() => { PlayHavenHandler.FinishPublisherContentRequestQueue(true); }));
		loadingSequence.Start();
	}

	/// <summary>
	/// Does nothing unless started. Processes stop and multitouch comes back before the screens are
	/// torn down. Every cached screen is destroyed, not only the current one. The background is
	/// shut down last.
	/// </summary>
	public override object Shutdown()
	{
		if (!_started)
			return null;

		base.Shutdown();
		TerminateProcesses();
		Input.multiTouchEnabled = true;

		specialDiscountHeroRefID = String.Empty;

		ShowTopBar(false);

		foreach (var screen in _screensCache)
		{
			screen.Value.Destroy();
		}

		_currentHero = null;
		_currentScreen = null;

		_sharedBackground.Shutdown();
		_sharedBackground = null;
		return null;
	}

	public void UpdateTopBar()
	{
		if (null != _topBar)
		{
			_topBar.GetComponent<TopBar>().UpdateContent(app.coreCtx);
		}
	}

	/// <summary>
	/// A fast-exit profile, or having no current screen, returns straight to the map. Otherwise the
	/// current screen handles the back press.
	/// </summary>
	public void BackButtonPressed()
	{
	    if ((_currentStartUpProfile != null && _currentStartUpProfile.fastExit) || _currentScreen == null)
	    {
	        app.SwitchToMapFromUI();
	    }
	    else
	    {
	        _currentScreen.OnBackButtonPressed();
	    }
	}

	void OnTabButtonPressed(string tabName)
	{
		SwitchScreenTo(tabName);
	}

	/// <summary>
	/// Unknown names are ignored.
	/// </summary>
	public void SwitchScreenTo(string screenName)
	{
		UIScreen screen = null;
		if (_screensCache.TryGetValue(screenName, out screen))
		{
			SwitchScreenTo(screen);
		}
		else
		{
		}
	}

	public void SwitchScreenTo(string screenName, Hero hero)
	{
		UIScreen screen = null;
		if (_screensCache.TryGetValue(screenName, out screen))
		{
			SwitchScreenTo(screen, hero);
		}
		else
		{
		}
	}

	/// <summary>
	/// The hero is set before the switch, and the heroes button is set again afterwards.
	/// </summary>
	private void SwitchScreenTo(UIScreen screen, Hero hero)
	{
		currentHero = hero;
		SwitchScreenTo(screen);
		_sharedBackground.heroesButton.selectedHero = hero;
	}

	/// <summary>
	/// Null is ignored, and a screen with the current screen's name is a no-op. Otherwise the
	/// current screen is shut down. A screen that is not yet initialized is initialized by an
	/// action sequence that then calls this method again. Only an initialized screen becomes
	/// current and is started.
	/// </summary>
	private void SwitchScreenTo(UIScreen screen)
	{
		if (screen == null)
		{
			return;
		}

		if (_currentScreen != null)
		{
			if (screen.Name() == _currentScreen.Name())
			{
				return;
			}
			_currentScreen.Shutdown();
		}
		else
		{
		}

		if (!screen.isInitialized)
		{
			var loadingSequence = new ActionSequence();
			loadingSequence.Add(new ActionLoadingScreen(screen, _uiCamera, this, false));
			loadingSequence.Add(new ActionCall(() => { SwitchScreenTo(screen); }));
			loadingSequence.Start();
			return;
		}

		_currentScreen = screen;
		_currentScreen.StartUp();
		SpriteRoot specialSprite = _currentScreen.specialSprite();
	}

	/// <summary>
	/// Returns the on-sale item with the most overrideTimeLeft, or null if none is on sale.
	/// Starting from TimeSpan.MinValue lets any time win the first comparison. The strict &gt;
	/// keeps the earliest item on a tie.
	/// </summary>
	public ShopConfigItem ItemWithLongestSale()
	{
		var group = shopConfig.groups[(int) ShopGroup.ItemsOnSale];
		ItemShopItem maxTimeItem = null;
		TimeSpan maxTime = TimeSpan.MinValue;
		foreach (var itemRef in group.itemRefs)
		{
			var item = itemRef.item as ItemShopItem;
			if (item.OnSale())
			{
				var itemTime = item.overrideTimeLeft;
				if (itemTime > maxTime)
				{
					maxTime = itemTime;
					maxTimeItem = item;
				}
			}
		}
		return maxTimeItem;
	}

	private UIScreen _currentScreen;

	private SharedBackground _sharedBackground;

	private Hero _currentHero;

	/// <summary>
	/// A sequence step that initializes a screen under the given parent, optionally shuts it down
	/// again, and finishes inside Start.
	/// </summary>
	private class ActionLoadingScreen : GameAction
	{
		private UIScreen _screenToLoad;
		private Transform _parent;
		private UIContext _context;
		private bool _performShutDown;

		public ActionLoadingScreen(UIScreen screen, Transform screenParent, UIContext context, bool performShutDown)
		{
			_screenToLoad = screen;
			_parent = screenParent;
			_context = context;
			_performShutDown = performShutDown;
		}

		public override void Start()
		{
			base.Start();
			_screenToLoad.Init(_parent);
			if (_performShutDown)
			{
				_screenToLoad.Shutdown();
			}
			Finish();
		}
	}

	/// <summary>
	/// Filled in StartProcesses during StartUp. TerminateProcesses clears it, so the next StartUp
	/// adds a fresh controller.
	/// </summary>
	private MultiTypedList<GameProcess> processes = new MultiTypedList<GameProcess>();

	private void StartProcesses()
	{
		processes.Add(new UIAchievementsWindowController(this));

		foreach (GameProcess process in processes.GetAll())
			process.Start();
	}

	private void TerminateProcesses()
	{
		foreach (GameProcess process in processes.GetAll())
			process.Terminate();
		processes.Clear();
	}
}
