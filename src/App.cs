/*
 * Boots the game and moves the player between three contexts: the world map, a dungeon battle and
 * the menu UI. Start calls Init, which loads reference data and the app configuration, creates and
 * initializes the core, map, dungeon and UI contexts, fills the private service fields, and loads
 * the save or resets it. One frame later it starts either the current tutorial stage or the first
 * context stored in the player data. Each switch runs inside a loading-splash action that shuts
 * down one context, loads the "empty" scene through StartGC and starts the next. Update routes the
 * Escape key, polls the store and ad handlers, and writes the save whenever save types are
 * pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.DynamicContentPipeline;
using UnityEngine;
using System.Xml.Serialization;
using Object = UnityEngine.Object;
using Rect = UnityEngine.Rect;

/// <summary>
/// Only one App is reachable through the static accessors. Init stores it in _instance, and
/// OnDestroy or Restart clear it.
/// </summary>
public class App : MonoBehaviour
{
    #region Constants

    /// <summary>
    /// Init passes this folder to Reference.BuildFromPath together with the name "reference" when
    /// reference data has not been built yet.
    /// </summary>
    public static string configsPath = "Assets/Configs/TextAssets/";
    public static string configsEncountersPath = "Assets/Configs/Encounters/";

    public static string dungeonCharactersPath = "Assets/Prefabs/Entities/Dungeons/Characters/";
    public static string dungeonItemsPath = "Assets/Prefabs/Entities/Dungeons/Items/";
    public static string dungeonHeroesItemsPath = "Assets/Prefabs/Entities/Dungeons/Items/heroes/";
    public static string dungeonMonstersItemsPath = "Assets/Prefabs/Entities/Dungeons/Items/monsters/";
    public static string dungeonCommonItemsPath = "Assets/Prefabs/Entities/Dungeons/Items/common/";
    public static string dungeonPath = "Assets/Prefabs/Entities/Dungeons/";
    public static string uiPath = "Assets/Prefabs/UI/";
    public static string texturesPath = "Assets/Textures/";
    public static string uiTexturesPath = "Assets/Textures/UI/";
    public static string materialsPath = "Assets/Materials/";
    public static string texturesDungeonMonstersPath = "Assets/Textures/Entities/Dungeons/Characters/monsters/";
    public static string sfxPath = "Assets/SFX/";

    public static string saveFileName = "epicHeroesSave";
    public static string saveFileName_backup1 = "epicHeroesSave_backup1";
    public static string saveFileName_backup2 = "epicHeroesSave_backup2";

    #endregion // Constants

    #region App configuration

    /// <summary>
    /// Root of the tunable settings tree. Init replaces the default instance with the result of
    /// Factory.LoadAppConfiguration. Every section field below starts as a new object, so a
    /// Configuration created with new never has a null section.
    /// </summary>
    [System.Serializable]
    public class Configuration
    {
        /// <summary>
        /// Builds a new list on every call, so callers may change it freely. It holds the eight
        /// nested section types GlobalEffects to Events, plus Tutorial.Configuration and
        /// SlowMotion, ten entries in all.
        /// </summary>
        public static List<System.Type> GetTypesList()
        {
            return new List<System.Type>()
            {
                typeof (App.Configuration.GlobalEffects),
                typeof (App.Configuration.Resurrect),
                typeof (App.Configuration.Combat),
                typeof (App.Configuration.Loot),
                typeof (App.Configuration.Heroes),
                typeof (App.Configuration.FeatureVersions),
                typeof (App.Configuration.Player),
                typeof (App.Configuration.Events),
                typeof (Tutorial.Configuration),
                typeof (SlowMotion)
            };
        }

        [System.Serializable]
        public class Player
        {
            /// <summary>
            /// The explicit public parameterless constructor lets serializers that need one, such
            /// as XmlSerializer, create the type.
            /// </summary>
            [System.Serializable]
            public class TapjoyRange
            {
                public string name;
                public int min;

                public TapjoyRange()
                {
                }
            }

            public List<string> rateMeMissionIds = new List<string>();
            /// <summary>
            /// UserHasCompletedInitialPart looks up this mission id. While that mission exists and
            /// is not completed, the player counts as not past the initial part.
            /// </summary>
            public string serverTimeActivationMission = string.Empty;

            /// <summary>
            /// Unlike the other lists in this section, this one has no initializer, so it stays
            /// null unless the loaded data supplies it.
            /// </summary>
            public List<TapjoyRange> tapjoyRanges;
            public List<int> localNotificationsIntervalsMin = new List<int>();
            public List<int> dailyBonusLocalNotificationsDays = new List<int>();
            public int levelUpHeroStatesEachLevel = 5;
            public int hardRewardLevelUpHeroStates = 1;
            public int loseAmountInRowToShowTimeToUpgradeDialog = 5;
            public int winAmountInRowToShowItemUpgradeReadyDialog = 3;
            /// <summary>
            /// Read through UseLocalTime. When true, GetTrustedCurrentTime and GetTrustedLocalTime
            /// use the device clock instead of ServerTime.
            /// </summary>
            public bool useLocalTime;

            public Player()
            {
            }
        }

        [System.Serializable]
        public class Loot
        {
            public int minAmountSoftHeaps = 2;
            public int maxAmountSoftHeaps = 3;
            public float delayBetweenLootSec = 0.3f;
            public float delayForCollectionSec = 5.0f;

            public float blinkingDuration = 1.0f;
            public float blinkingFrequencyOnStart = 1.0f;
            public float blinkingFrequencyOnEnd = 5.0f;
            public Color blinkingColor = UnityEngine.Color.white;

            public float missionSoftRewardPart = 0.5f;
            public float transitionSoftRewardPart = 0.1f;
            public float transitionCurrenciesRewardPart = 0.33f;
        }

        [System.Serializable]
        public class Combat
        {
            /// <summary>
            /// Pairs an actor property with a base value. The property defaults to UNDEFINED until
            /// the loaded data sets it.
            /// </summary>
            [System.Serializable]
            public class LimitedProperty
            {
                public ActorProperty name = ActorProperty.UNDEFINED;
                public float baseValue;
            }

            public bool instantIntro = false;
            public List<Vector2> limitedPropertyCurve = new List<Vector2>();
            public List<LimitedProperty> limitedProperties = new List<LimitedProperty>();
            public bool tweakCameraFOV = true;
            public bool showActorModDebugInfo = true;
            public float minTauntAggro = 10000000.0f;
            public float minAbilityAttackAggro = 15000000.0f;
            public float healSeftHpPart = 0.5f;
            public float minRadiusForChangingPosition = 2.0f;
            public float maxRadiusForChangingPosition = 5.0f;
            public float changingPositionSpeedModification = 100.0f;
            public float minRadiusForFear = 1.0f;
            public float maxRadiusForFear = 3.0f;
            public float fearSpeedModification = 20.0f;
            public float notMissDistanceHeroesPercent = 10.0f;
            public float notMissDistanceMonstersPercent = 10.0f;
            public float notProjectileMissDistanceHeroes = 0.1f;
            public float notProjectileMissDistanceMonsters = 0.1f;
            public float defaultMissChancePercent = 5.0f;
            public float missRecoveryPercent = 10.0f;
            public float critRecoveryPercent = 10.0f;
            public float blockRecoveryPercent = 10.0f;
            public float dodgeRecoveryPercent = 10.0f;
            public float targetSelectionRadiusMultiplier = 1.0f;
            public float godModePartHp = 0.25f;
            public float delayBeforeWinDialog = 3.0f;
            public float healerToAttackerDecreasePercent = 30.0f;
            public float deathMovingUndergroundSpeed = 1.0f;
            public float teleportToFormationDelaySec = 5.0f;
            /// <summary>
            /// The pack rarity used for previews defaults to UNCOMMON when the configuration does
            /// not set it.
            /// </summary>
            public HeroPackRef.PackRarity previewHeroPack = HeroPackRef.PackRarity.UNCOMMON;
        }

        [System.Serializable]
        public class Resurrect
        {
            public float bombTimeSec = 3.0f;
            public float bombKnockBackRadius = 5.0f;
            public float bombKnockBackDistance = 5.0f;
            public float bombKnockBackSpeed = 10.0f;
            public float bombBaseDamage = 300.0f;
            public float resurrectTimeAfterBombSec = 1.0f;
            public float resurrectBlinkingDurationSec = 0.5f;
        }

        [System.Serializable]
        public class GlobalEffects
        {
            /// <summary>
            /// Effect names default to an empty string rather than null, so string operations on an
            /// unset name do not throw.
            /// </summary>
            public string tauntEffectName = string.Empty;
            public string stunEffectName = string.Empty;
            public string fearEffectName = string.Empty;
            public string turnToEvilEffectName = string.Empty;
            public string selectionEffectName = string.Empty;
            public string selectionCombatEffectName = string.Empty;
            public string selectionCombatLineEffectName = string.Empty;
            public string resurrectEffectName = string.Empty;
            public string resurrectOneEffectName = string.Empty;
            public string teleportEffectName = string.Empty;
            public string mineGrabEffectName = string.Empty;
        }

        [System.Serializable]
        public class ShopConfig
        {
            public float softSellPriceMultiplyer = 0.33f;
            public float hardToSoftMultiplyer = 100.0f;
            public List<Color> rarityColours = new List<Color>();
            public List<Color> rarityItemsColours = new List<Color>();
            public List<Color> rarityTextColors = new List<Color>();
        }

        [System.Serializable]
        public class IAPConfig
        {
            public List<float> iapIconsShift = new List<float>();
        }

        [System.Serializable]
        public class Heroes
        {
            public int firstAbilityUnclockLevel = 1;
            public int secondAbilityUnclockLevel = 7;
            public int thirdAbilityUnclockLevel = 12;
            public int amountPointsForLevelUp = 2;
            public int addPointsEveryNLevels = 2;
            public int addPointsOnFirstLevel = 3;
            public float skillResetPricePerLevel = 0.5f;
            public int levelUpSkillPointPrice = 5;
        }

        [System.Serializable]
        public class FeatureVersions
        {
            [System.Serializable]
            public class RunicItemFeature
            {
                public string unlockMissionId;
                public string runicItemId;
                public string runicItemForInfoId;
                public string itemForInfoFuseId1;
                public string itemForInfoFuseId2;
                public string heroId;
                /// <summary>
                /// Each entry is an id with an amount. IdAmountPair at the end of this class
                /// decides whether it counts as an item or a currency.
                /// </summary>
                public List<IdAmountPair> currencies = new List<IdAmountPair>();
            }

            public List<string> heroRequestMissionsToReset = new List<string>();
            public RunicItemFeature runicItem = new RunicItemFeature();
            public List<IdAmountPair> speedUpCurrencies = new List<IdAmountPair>();
            public List<Features.FeatureVersionConf> versions = new List<Features.FeatureVersionConf>();
        }

        [System.Serializable]
        public class Events
        {
            [System.Serializable]
            public class EventTypeConf
            {
                public float penaltyPointsPerSec;
                public float minPointsPercent;
                public GameEventType type;
                public string currencyPointId;
                /// <summary>
                /// Defaults to an empty string so an event type without a leaderboard still has a
                /// non-null id.
                /// </summary>
                public string GCLeaderBoardId = string.Empty;
            }

            public List<EventTypeConf> eventTypes = new List<EventTypeConf>();
            public int challengeRewardSoft = 100;
            public List<string> heroRequestMissionsToReset = new List<string>();
        }

        /// <summary>
        /// Init calls slowMotion.Init(this) right after loading the configuration. That happens
        /// only on the loaded instance, never on this default one.
        /// </summary>
        public Tutorial.Configuration tutorial = new Tutorial.Configuration();
        public SlowMotion slowMotion = new SlowMotion();
        public bool featuredItemEnabled = true;

        /// <summary>
        /// One instance per section. A loaded configuration that lacks a section keeps these
        /// defaults only if the loader leaves the field initializer in place.
        /// </summary>
        public Player player = new Player();
        public Loot loot = new Loot();
        public Combat combat = new Combat();
        public Resurrect resurrect = new Resurrect();
        public GlobalEffects globalEffects = new GlobalEffects();
        public ShopConfig shopConfig = new ShopConfig();
        public IAPConfig iapConfig = new IAPConfig();
        public Heroes heroes = new Heroes();
        public FeatureVersions features = new FeatureVersions();
        public Events events = new Events();
    }

    #endregion // App configuration

    #region App contexts

    /// <summary>
    /// Screen and dialog state flags that other components set. UpdateInput reads them to decide
    /// what Escape does. StartUpMapContext, ShutdownMapCtx and SwitchToUIScreenFromMap also set
    /// atMap and inCombat.
    /// </summary>
    public bool atMap;
    public bool popUpShown;
    public bool IAPPopUpShown;
    /// <summary>
    /// UpdateInput clears this flag at the end of every call. A true value therefore blocks the map
    /// exit prompt only at the next Escape check.
    /// </summary>
    public bool CurrentDialogClosed;
    public bool inCombat;
    public bool levelUpShown;
    public bool isHeroListShown;
    public bool stayOrLeaveDialogShown;
    public bool difficultySelectionShown;
    public bool startBattleShown;
    public bool noExperienceShown;
    public bool IAPPurchaseFailedShown;
    public bool MysteryBoxYouWonShown;
    public bool MysteryBoxDetailsShown;
    public bool DailyBonusRewardDialogShown;
    public bool onMapStoryDialogShown;
    public bool onDungeonKeeperDialog;
    public bool onDungeonKeeperInfoDialog;
    public bool onDungeonKeeperClaimDialog;
    public bool onDiscountHeroPackDialog;
    public bool onSpeedUp;
    public bool onGPGSDialog;
    public bool onMysteryBoxSpin;

    /// <summary>
    /// Created and initialized in Init and exposed through the dungeonCtx, mapCtx, coreCtx and
    /// uiCtx properties. All four are null before Init runs.
    /// </summary>
    CoreContext _coreContext = null;
    MapContext _mapContext = null;
    DungeonContext _dungeonContext = null;
    UIContext _uiContext = null;

    /// <summary>
    /// Starts true, so Update skips input, store and ad polling until other code sets loadingNow to
    /// false. Handle_Interrupt also checks it before showing the pause menu on resume.
    /// </summary>
    bool _loadingNow = true;

    /// <summary>
    /// Static shortcut to the live configuration. It dereferences Instance(), so calling it before
    /// Init stores the instance, or after OnDestroy, throws a NullReferenceException.
    /// </summary>
    public static Configuration Conf()
    {
        return Instance().conf;
    }

    public bool loadingNow
    {
        get
        {
            return _loadingNow;
        }
        set
        {
            _loadingNow = value;
        }
    }

    public static bool shadowsEnabled
    {
        get
        {
            return App.Instance().quality.ShadowsEnabled;
        }
    }

    /// <summary>
    /// Exposes the SaveManager's pending save types. The private Save, run every frame from Update,
    /// writes whenever the pending value is not None.
    /// </summary>
    public FlagsWrapper<SaveManager.SaveType> saveFlags
    {
        get
        {
            return saveMgr.saveTypes;
        }
        set
        {
            saveMgr.saveTypes = value;
        }
    }

    /// <summary>
    /// The byte array is stored on the SaveManager, so it goes into the save together with the
    /// other data.
    /// </summary>
    public byte[] fowData
    {
        get
        {
            return saveMgr.fowData;
        }
        set
        {
            saveMgr.fowData = value;
        }
    }

    public void SaveAll()
    {
        Save(SaveManager.SaveType.All);
    }

    /// <summary>
    /// Adds the given type to the pending set and saves right away instead of waiting for Update.
    /// The result goes to _saveResult, where Update looks for IOEXEPTION.
    /// </summary>
    public void Save(SaveManager.SaveType type)
    {
        saveMgr.saveTypes.Set(type);
        _saveResult = saveMgr.Save();
    }

    /// <summary>
    /// Called every frame from Update and from ShutdownMapCtx. It writes only when some save type
    /// is pending, so idle frames do no I/O.
    /// </summary>
    void Save()
    {
        if (saveMgr.saveTypes.Get() != SaveManager.SaveType.None)
        {
            _saveResult = saveMgr.Save();
        }
    }

    public NetworkReachability GetNetworkReachability()
    {
        return Application.internetReachability;
    }

    /// <summary>
    /// Subscribed to UnityApplication.OnAppPause in Init, with true on pause and false on resume.
    /// On resume, the pause menu opens only for a running dungeon outside the tutorial, while
    /// nothing is loading and no dialog is queued. This keeps it from stacking on top of another
    /// dialog.
    /// </summary>
    public void Handle_Interrupt(bool pause)
    {
        // pause handler
        if (pause)
        {
            gameNotifications.ResetLocalNotificationsImmediately();
            globalTimers.FlushTimersToLog();
            soundManager.StopMusic();
        }
        else
        {
            if (dungeonCtx.started && !coreCtx.isTutorial && !loadingNow && GetComponent<DialogsQueue>().IsEmpty())
            {
                PauseMenuDialog.ShowDialog(dungeonCtx);
            }
            
            LoginToGC();
           
            // Music restarts after a two-second delay, not immediately on resume.
            soundManager.ResumeMusicDelayed(2.0f);
        }
    }

    /// <summary>
    /// The order matters. conf is loaded before the contexts exist, the mission manager is
    /// initialized after mapCtx, and the save is loaded only after the store and the event manager
    /// are set up. SoundManager is initialized after the save so it gets the saved music and sound
    /// choices.
    /// </summary>
    public void Init()
    {
        var goApp = gameObject;
        
        Application.targetFrameRate = 1000;

        LocalizationUtils.Init();

        // The built flag keeps reference data from being parsed again on later Init calls. Restart
        // calls Reference.Reset so the next boot rebuilds it.
        if (!Reference.built)
        {
            Reference.BuildFromPath(configsPath, "reference");
        }
        // UpdateInput sets the time scale to 0 while the exit prompt is shown, so Init starts from
        // normal speed.
        Time.timeScale = 1.0f;

        conf = Factory.LoadAppConfiguration();
        conf.slowMotion.Init(this);
        _coreContext = new CoreContext(this);
        _mapContext = new MapContext(this);
        _dungeonContext = new DungeonContext(this);
        _uiContext = new UIContext(this);

        // All contexts are initialized here, before _instance is set below. App.Instance() still
        // returns the old value or null during these calls.
        coreCtx.Initialize();
        mapCtx.Initialize();
        dungeonCtx.Initialize();
        coreCtx.missionManager.Init(mapCtx);

        // From this point the static Instance(), Conf() and related helpers refer to this object.
        SetInstance<App>(ref _instance, this);
        // quality.Init runs right after assignment because the shadowsEnabled property reads from
        // it.
        SetInstance<QualitySetter>(ref _quality, new QualitySetter()); quality.Init();
        SetInstance<UIManager>(ref _uiManager, UnityApplication.GetGlobalComponent<UIManager>());
        SetInstance<Camera>(ref _uiCamera, GameObject.Find("UICamera").GetComponent<Camera>());
        SetInstance<SoundManager>(ref _soundManager, GetComponent<SoundManager>());
        SetInstance<InputAdapter>(ref _inputAdapter, GetComponent<InputAdapter>());
        SetInstance<GlobalTimers>(ref _globalTimers, GetComponent<GlobalTimers>()); globalTimers.Init();
        SetInstance<TipWindowQueue>(ref _tipWindowQueue, GetComponent<TipWindowQueue>()); _tipWindowQueue.Initialize(this);
        SetInstance<DialogsQueue>(ref _dialogsQueue, GetComponent<DialogsQueue>()); _dialogsQueue.Initialize(this);
        _uiContext.LoadStore(false);
        _coreContext.gameEventManager.Init(this);
        // Both the game event manager and Handle_Interrupt listen to the same pause event.
        // Shutdown removes only Handle_Interrupt.
        unityApplication.OnAppPause += _coreContext.gameEventManager.Handle_ApplicationPause;
        SetInstance<SaveManager>(ref _saveMgr, new SaveManager(_coreContext, _mapContext));

        // When loading fails, Reset sets the save data to its starting state, so the contexts
        // always have player data to work with.
        if (!saveMgr.Load())
        {
            saveMgr.Reset();
        }

        SetInstance<SocialHandler>(ref _socialHandler, new SocialHandler(_coreContext));
        SetInstance<GameNotifications>(ref _gameNotifications, new GameNotifications(this));
        unityApplication.OnAppPause += Handle_Interrupt;
        soundManager.Init(this, _coreContext.player.isMusicEnabled, _coreContext.player.isSoundEnabled);
        // VGPProcessor is added to this GameObject at runtime rather than fetched with
        // GetComponent.
        SetInstance<VGPProcessor>(ref _vgpProcessor, goApp.AddComponent<VGPProcessor>()); vgpProcessor.Initialize(this);

        
        FlurryAnalytics.Init();
        PlayHavenHandler.Start(_coreContext);
        DailyBonusHandler.Start();
       
        // Starts a coroutine that polls for dynamic content updates every 30 seconds for as long
        // as this object lives.
        StartCoroutine(CheckForTheGameUpdates());

        // OnScreenLog and FpsCounter components on this object are removed at startup.
        OnScreenLog log = GetComponent<OnScreenLog>();
        Destroy(log);
        FpsCounter counter = GetComponent<FpsCounter>();
        Destroy(counter);

        uiCtx.Initialize();
        
        UIFloatingManager.Instance().InitApp(this);
    }

    /// <summary>
    /// Logs in to the social service only outside the tutorial and only once the map context has
    /// started.
    /// </summary>
    void LoginToGC()
    {
        if (!coreCtx.isTutorial && mapCtx.started)
        {
            socialHandler.Login();
        }
    }

    /// <summary>
    /// Never exits on its own. Unity stops it when this MonoBehaviour or its GameObject is
    /// destroyed or deactivated.
    /// </summary>
    IEnumerator CheckForTheGameUpdates()
    {
        while (true)
        {
            DynamicContent.CheckForUpdates();
            yield return new WaitForSeconds(30);
        }
    }

    /// <summary>
    /// Public default that Init replaces with the loaded configuration. Code that keeps a reference
    /// to the old object from before Init will not see the loaded values.
    /// </summary>
    public Configuration conf = new Configuration();
    private SaveManager.SaveResult _saveResult;

    UnityEngine.NetworkReachability _cachedNetworkReachability;
    /// <summary>
    /// Update decreases this by one each frame while it is above 0, so it counts frames down to
    /// zero.
    /// </summary>
    int _updatesTillNetworkReachabilityUpdate = 0;

    /// <summary>
    /// Awake numbers each App in creation order from 0. The static counter is never reset, so an
    /// App created after a restart gets the next number, not 0.
    /// </summary>
    public int instanceNumber;
    public static int instanceAmount = 0;

    void Awake()
    {
        instanceNumber = instanceAmount++;
    }

    /// <summary>
    /// StartFirstContext runs from a one-frame wait action, so the first context starts in a later
    /// frame than Init.
    /// </summary>
    void Start()
    {
        Init();

        ActionWait1Frame wait = new ActionWait1Frame();
        wait.OnFinish += (obj) => StartFirstContext();
        wait.Start();       
    }

    /// <summary>
    /// If shutting down the current stage returns false, a dungeon shutdown has already triggered
    /// Restart, and the stage is left unchanged. Otherwise the stage enum moves up by one.
    /// </summary>
    public void NextTutorialStage()
    {
        if (ShutdownTutorialStage())
        {
            coreCtx.tutorial.stage = (Tutorial.Stage)((int)coreCtx.tutorial.stage + 1);

            // NUM_STAGES marks the end. Once it is reached, the tutorial is removed and saved
            // before the normal first screen starts, so a crash at that point does not replay the
            // tutorial.
            if ((int)Tutorial.Stage.NUM_STAGES <= (int)coreCtx.tutorial.stage)
            {
                coreCtx.RemoveTutorial();
                SaveAll();
                StartDefaultFirstContext();
            }
            else
            {
                StartUpTutorialStage();
            }
        }
    }

    /// <summary>
    /// Closes the context opened by the current stage and reports whether the flow may go on.
    /// Dungeon stages return false when pending content updates cause a restart. Stage 3 releases
    /// the button lock before closing the map, and stage 4 logs the inventory-tap tutorial event.
    /// Any other stage has no context to close and returns true.
    /// </summary>
    private bool ShutdownTutorialStage()
    {
        switch (coreCtx.tutorial.stage)
        {
            case Tutorial.Stage.STAGE_1_DUNGEON:
                {
                    DungeonOutput trash;
                    return ShutdownDungeonCtx(out trash);
                }

            case Tutorial.Stage.STAGE_2_UI:
                {
                    return ShutdownUICtx();
                }

            case Tutorial.Stage.STAGE_3_MAP:
                {
                    ButtonProcessor.ResetLock();

                    return ShutdownMapCtx();
                }

            case Tutorial.Stage.STAGE_4_DUNGEON:
                {
                    GameAnalytics.Log_TUTORIAL_ACTION(Tutorial.TutorialEvent._12_INVENTORY_TAP);

                    DungeonOutput trash;
                    return ShutdownDungeonCtx(out trash);
                }

            case Tutorial.Stage.STAGE_5_UI:
                {
                    return ShutdownUICtx();
                }

            default:
                {
                    return true;
                }
        }
    }

    /// <summary>
    /// ValidateStage runs first, so the switch sees a checked stage. Each known stage starts one
    /// context and returns true. For any other stage the tutorial is removed and false is returned,
    /// so StartFirstContext falls back to the default first context.
    /// </summary>
    private bool StartUpTutorialStage()
    {
        coreCtx.tutorial.ValidateStage(_coreContext);
        Tutorial.Configuration config = coreCtx.tutorial.GetCfg();

        switch (coreCtx.tutorial.stage)
        {
            case Tutorial.Stage.STAGE_1_DUNGEON:
                {
                    LoadingSplashRotator.RotateLoadingScreen(
                        LoadingTipRef.Context.DUNGEON,
                        Reference.Get<BattleRef>(config.firstBattleId).loadingTags,
                        Reference.Get<BattleRef>(config.firstBattleId).loadingKey);

                    dungeonCtx.StartUp(new DungeonInput {battle = new BattleInfo(config.firstBattleId)});

                    return true;
                }

            case Tutorial.Stage.STAGE_2_UI:
                {
                    LoadingSplashRotator.RotateLoadingScreen(
                        LoadingTipRef.Context.UI,
                        null,
                        "tutorial");

                    // The profile overload calls SetFirstContextToUI, which does nothing while the
                    // tutorial is active, so tutorial screens are not saved as the first context.
                    UIContextStartUpProfile uiSUP = new UIContextStartUpProfile();
                    uiSUP.screenNameToStart = "Packs";
                    uiSUP.currentClassHeroId = "Ranger";
                    StarUpUIContext(uiSUP);

                    return true;
                }

            case Tutorial.Stage.STAGE_3_MAP:
                {
                    StartUpMapContext(null);

                    return true;
                }

            case Tutorial.Stage.STAGE_4_DUNGEON:
                {
                    LoadingSplashRotator.RotateLoadingScreen(
                        LoadingTipRef.Context.DUNGEON,
                        Reference.Get<BattleRef>(config.secondBattleId).loadingTags,
                        Reference.Get<BattleRef>(config.secondBattleId).loadingKey);

                    dungeonCtx.StartUp(new DungeonInput {battle = new BattleInfo(config.secondBattleId)});

                    return true;
                }

            case Tutorial.Stage.STAGE_5_UI:
                {
                    LoadingSplashRotator.RotateLoadingScreen(
                    LoadingTipRef.Context.UI,
                    null,
                    "tutorial");

                    // Stage 5 calls ChangeCore on the tutorial with the core context before its UI
                    // screen starts.
                    coreCtx.tutorial.ChangeCore(_coreContext);

                    UIContextStartUpProfile uiSUP = new UIContextStartUpProfile();
                    uiSUP.screenNameToStart = "Inventory";
                    uiSUP.currentClassHeroId = "Ranger";
                    StarUpUIContext(uiSUP);

                    return true;
                }

            default:
                {
                    coreCtx.RemoveTutorial();
                    return false;
                }
        }
    }

    /// <summary>
    /// Starts the context stored in the player data. Only MAP and UI are handled, so any other
    /// FirstContext value starts no context.
    /// </summary>
    private void StartDefaultFirstContext()
    {
        switch(coreCtx.player.firstContext)
        {
            case PlayerData.FirstContext.MAP:
                {
                    StartUpMapContext(null);
      
                    break;
                }

            case PlayerData.FirstContext.UI:
                {
                    // This is the screen name SetFirstContextToUI stored, with "Packs" already
                    // saved as "Heroes".
                    StarUpUIContext(coreCtx.player.firstUIContextScreen);


                    break;
                }
        }
    }

    /// <summary>
    /// The IAP dialog is initialized with the UI store config before any context starts. The
    /// default context runs when there is no tutorial, or when StartUpTutorialStage returns false
    /// because the stage was past the last one.
    /// </summary>
    private void StartFirstContext()
    {
        IAPDIalog.Initialize(this,uiCtx.shopConfig);

        if (!coreCtx.isTutorial || !StartUpTutorialStage())
        {
            StartDefaultFirstContext();
        }
    }
    
    /// <summary>
    /// Handles Escape in priority order: open popup, then the GPGS dialog, then the IAP popup,
    /// which blocks everything below. After that it opens the pause menu in combat, the exit prompt
    /// on the map, or goes back in the UI context. During the tutorial it always shows the exit
    /// prompt, with empty arguments.
    /// </summary>
    void UpdateInput()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (!coreCtx.isTutorial)
            {
                if (popUpShown)
                {
                    popUpShown = false;
                }
                else if (onGPGSDialog)
                {
                    onGPGSDialog = false;
                }
                else if (!IAPPopUpShown)
                {
                    if (inCombat)
                    {
                        PauseMenuDialog.ShowDialog(dungeonCtx);
                    }
                    else if (atMap)
                    {
                        // On the map, Escape first only closes the daily bonus flag. A second
                        // Escape then reaches the exit prompt.
                        if (DailyBonusRewardDialogShown)
                        {
                            DailyBonusRewardDialogShown = false;
                        }
                        else if (!onMapStoryDialogShown && !CurrentDialogClosed)
                        {
                            // Freezes the game only if it is running. A time scale at or below
                            // 0.001 is left as it is.
                            if (Time.timeScale > 0.001f)
                            {
                                Time.timeScale = 0;
                            }

                            // Passes this object's name and the method name "resumeGame". That
                            // method sets the time scale back to 1.
                            AJavaTools.UI.ShowExitPrompt(gameObject.name, "resumeGame");
                        }
                    }
                    else if (!onSpeedUp && !levelUpShown && !isHeroListShown && !MysteryBoxYouWonShown && !onDiscountHeroPackDialog)
                    {
                        if (MysteryBoxDetailsShown && !onMysteryBoxSpin)
                        {
                            MysteryBoxDetailsShown = false;
                        }
                        else if (!onMysteryBoxSpin)
                        {
                            _uiContext.BackButtonPressed();
                        }
                    }
                }
            }
            else
            {
                // IN TUTORIAL
                AJavaTools.UI.ShowExitPrompt(string.Empty, string.Empty);
            }
        }

        CurrentDialogClosed = false;
    }

    /// <summary>
    /// Name-based target passed to ShowExitPrompt. It restores the time scale that UpdateInput set
    /// to 0.
    /// </summary>
    void resumeGame()
    {
        Time.timeScale = 1;
    }

	/// <summary>
	/// Input, IAP retries, the ad handlers and the deprecated-skills notice run only when not
	/// loading. Notifications, the social handler and the save run every frame.
	/// </summary>
	void Update () 
    {
		if (!loadingNow)
        {
            UpdateInput();

            if (IAPDIalog.HasUndeliveredIAPs())
            {
                IAPDIalog.TryRetriveProducts();
            }

            TapjoyHandler.Handle_GameUpdate(this);
            AdColonyHandler.Handle_GameUpdate(this);

            // The deprecation flag is cleared even in the tutorial, so a player in the tutorial
            // never sees this notice.
            if (coreCtx.heroAbilitiesVersionDeprecated)
            {
                if (!coreCtx.isTutorial)
                {
                    StandardDialog.ShowOkDialog(this,
                        Zenmetor.Localization.Strings.GetString("IDS_SKILLS_VERSION_DEPRECATED_TITLE"),
                        Zenmetor.Localization.Strings.GetString("IDS_SKILLS_VERSION_DEPRECATED_TEXT"));
                }

                coreCtx.heroAbilitiesVersionDeprecated = false;
            }
        }

        gameNotifications.Handle_Update();
        socialHandler.Handle_Update(this);

        Save();

        // Shown once per failed save, after which the result is reset to UNDEF. While loading, the
        // IOEXEPTION result stays set, and the dialog appears on the first frame after loading
        // ends.
        if (_saveResult == SaveManager.SaveResult.IOEXEPTION && !loadingNow)
        {
            StandardDialog.ShowOkDialog(this,
                Zenmetor.Localization.Strings.GetString("IDS_INSUFFICIENT_SPACE_TITLE"),
                Zenmetor.Localization.Strings.GetString("IDS_INSUFFICIENT_SPACE_TEXT"));
            _saveResult = SaveManager.SaveResult.UNDEF;
        }

        if (_updatesTillNetworkReachabilityUpdate > 0)
        {
            --_updatesTillNetworkReachabilityUpdate;
        }
    }

    /// <summary>
    /// After the dungeon shuts down, CheckForUpdates may report pending content. In that case the
    /// whole app restarts and false is returned, so the caller must not start the next context.
    /// Otherwise it logs the updates and moves to the empty scene.
    /// </summary>
    private bool ShutdownDungeonCtx(out DungeonOutput output)
    {
        output = dungeonCtx.Shutdown() as DungeonOutput;

        if (CheckForUpdates())
        {
            Restart();
            return false;
        }

        unityApplication.LogUpdates();
        StartGC();

        return true;
    }

    /// <summary>
    /// Always returns true. It has the same signature as the other shutdown helpers so callers can
    /// chain them the same way.
    /// </summary>
    private bool ShutdownUICtx()
    {
        uiCtx.Shutdown();
        unityApplication.LogUpdates();
        StartGC();

        return true;
    }

    /// <summary>
    /// Clears the map and combat flags and flushes any pending save before the map context shuts
    /// down, so map changes are written first.
    /// </summary>
    private bool ShutdownMapCtx()
    {
        atMap = false;
        inCombat = false;

        Save();

        mapCtx.Shutdown();
        unityApplication.LogUpdates();
        StartGC();

        return true;
    }

    /// <summary>
    /// Has no effect during the tutorial. Otherwise it records the map as the starting context,
    /// clears the saved UI screen and marks all data for saving.
    /// </summary>
    public void SetFirstContextToMap()
    {
        if (!coreCtx.isTutorial)
        {
            coreCtx.player.firstContext = PlayerData.FirstContext.MAP;
            coreCtx.player.firstUIContextScreen = string.Empty;
            saveFlags.Set(SaveManager.SaveType.All);
        }
    }

    /// <summary>
    /// Example: SetFirstContextToUI("Packs") saves "Heroes", so the next launch opens Heroes. The
    /// change affects only the local copy, so a caller that passed a profile still opens Packs this
    /// time.
    /// </summary>
    public void SetFirstContextToUI(string uiScreenName)
    {
        if (!coreCtx.isTutorial)
        {
            if(uiScreenName == "Packs")
                uiScreenName = "Heroes";

            coreCtx.player.firstContext = PlayerData.FirstContext.UI;
            coreCtx.player.firstUIContextScreen = uiScreenName;
            saveFlags.Set(SaveManager.SaveType.All);
        }
    }

    /// <summary>
    /// result is passed to mapCtx.StartUp. It is null when coming from the UI or at startup, and
    /// the dungeon output when returning from a battle.
    /// </summary>
    private void StartUpMapContext(object result)
    {
        atMap = true;

        inCombat = false;

        SetFirstContextToMap();

        mapCtx.StartUp(result);
    }

    /// <summary>
    /// Wraps a screen name in a profile with debugStore turned off.
    /// </summary>
    private void StarUpUIContext(string uiScreenName)
    {
        UIContextStartUpProfile uiSUP = new UIContextStartUpProfile();
        uiSUP.screenNameToStart = uiScreenName;
        uiSUP.debugStore = false;
        StarUpUIContext(uiSUP);
    }

    private void StarUpUIContext(UIContextStartUpProfile uiStartProfile)
    {
        SetFirstContextToUI(uiStartProfile.screenNameToStart);
        uiCtx.StartUp(uiStartProfile);
    }

    /// <summary>
    /// Defaults to the Heroes screen.
    /// </summary>
    private void StarUpUIContext()
    {
        StarUpUIContext("Heroes");
    }

    /// <summary>
    /// The loading screen tips come from the battle of the encounter chosen last on the map. The
    /// map's shutdown output becomes the dungeon's start input. This path calls mapCtx.Shutdown
    /// directly instead of ShutdownMapCtx, so atMap and inCombat keep their values and no pending
    /// save is flushed here.
    /// </summary>
    public void SwitchToDungeonFromMap()
    {
        LoadingSplashRotator.RotateLoadingScreen(
            LoadingTipRef.Context.DUNGEON,
            mapCtx.GetLastChosenEncounterInfo().battle.battleRef.loadingTags,
            mapCtx.GetLastChosenEncounterInfo().battle.battleRef.loadingKey);

        PlayHavenHandler.Handle_ContextShutdown();

        ActionLoadingSplashTurnOn act = new ActionLoadingSplashTurnOn(
            () => 
            {
                object output = mapCtx.Shutdown();
                uiCtx.Shutdown();
                StartGC();
                dungeonCtx.StartUp(output);
            });

        act.Start();
    }

    /// <summary>
    /// The map is recorded as the first context before the switch starts. If ShutdownDungeonCtx
    /// triggers a restart, the map is not started and the restart takes over.
    /// </summary>
    public void SwitchToMapScreenFromDungeon()
    {
        PlayHavenHandler.Handle_ContextShutdown();
        PlayHavenHandler.SetReturnFromDungeon();
        SetFirstContextToMap();

        LoadingSplashRotator.RotateLoadingScreen(
        LoadingTipRef.Context.MAP,
        null,
        null);


        ActionLoadingSplashTurnOn act = new ActionLoadingSplashTurnOn(
            () =>
            {
                DungeonOutput output;
                if (ShutdownDungeonCtx(out output))
                {
                    
                    StartUpMapContext(output);
                }
            });

        act.Start(); 
    }

    /// <summary>
    /// The map starts with a null result because no battle output comes from the UI.
    /// </summary>
    public void SwitchToMapFromUI()
    {
        PlayHavenHandler.Handle_ContextShutdown();

        LoadingSplashRotator.RotateLoadingScreen(
        LoadingTipRef.Context.MAP,
        null,
        null);


        ActionLoadingSplashTurnOn act = new ActionLoadingSplashTurnOn(
            () =>
            {
                if (ShutdownUICtx())
                {
                    StartUpMapContext(null);
                }
            });

        act.Start();
    }

    public void SwitchToUIScreenFromMap()
    {
        UIContextStartUpProfile profile = new UIContextStartUpProfile();
        profile.screenNameToStart = "Heroes";
        profile.debugStore = false;
        SwitchToUIScreenFromMap(profile);
    }

    /// <summary>
    /// Saves everything and clears the map and combat flags before the splash appears.
    /// ShutdownMapCtx inside the action clears them again and saves anything marked since.
    /// </summary>
    public void SwitchToUIScreenFromMap(UIContextStartUpProfile profile)
    {
        SaveAll();

        inCombat = false;
        atMap = false;

        PlayHavenHandler.Handle_ContextShutdown();

        LoadingSplashRotator.RotateLoadingScreen(
        LoadingTipRef.Context.UI,
        null,
        null);


        ActionLoadingSplashTurnOn act = new ActionLoadingSplashTurnOn(
            () =>
            {
                if (ShutdownMapCtx())
                {
                    StarUpUIContext(profile);
                }
            });

        act.Start();
    }

    /// <summary>
    /// Unlike the profile overload, this one does not call SaveAll first. It relies on
    /// ShutdownMapCtx to flush what is pending.
    /// </summary>
    public void SwitchToUIScreenFromMapByName(string uiScreenName)
    {
        PlayHavenHandler.Handle_ContextShutdown();

        LoadingSplashRotator.RotateLoadingScreen(
        LoadingTipRef.Context.UI,
        null,
        null);

        ActionLoadingSplashTurnOn act = new ActionLoadingSplashTurnOn(
            () =>
            {
                if (ShutdownMapCtx())
                {
                    StarUpUIContext(uiScreenName);
                }
            });

        act.Start();
    }

    /// <summary>
    /// The chosen screen is saved as the first context before the dungeon shuts down. If a content
    /// update restarts the app during shutdown, the next boot opens this UI screen.
    /// </summary>
    public void SwitchToUIScreenFromDungeon(string uiScreenName)
    {
        PlayHavenHandler.Handle_ContextShutdown();
        PlayHavenHandler.SetReturnFromDungeon();
        SetFirstContextToUI(uiScreenName);

        LoadingSplashRotator.RotateLoadingScreen(
        LoadingTipRef.Context.UI,
        null,
        null);

        ActionLoadingSplashTurnOn act = new ActionLoadingSplashTurnOn(
            () =>
            {
                DungeonOutput output;

                if (ShutdownDungeonCtx(out output))
                {
                    StarUpUIContext(uiScreenName);
                }
            });

        act.Start();
    }

    /// <summary>
    /// This overload does not record the first context up front. StarUpUIContext records it from
    /// the profile after the dungeon has shut down.
    /// </summary>
    public void SwitchToUIScreenFromDungeon(UIContextStartUpProfile profile)
    {
        PlayHavenHandler.Handle_ContextShutdown();

        LoadingSplashRotator.RotateLoadingScreen(
        LoadingTipRef.Context.UI,
        null,
        null);

        ActionLoadingSplashTurnOn act = new ActionLoadingSplashTurnOn(
            () =>
            {
                DungeonOutput output;

                if (ShutdownDungeonCtx(out output))
                {
                    StarUpUIContext(profile);
                }
            });

        act.Start();
    }

    /// <summary>
    /// Shortcut for the three named UI screens reached from a dungeon. Each one records that screen
    /// as the first context.
    /// </summary>
    public void SwitchToStoreScreenFromDungeon()
    {
        SwitchToUIScreenFromDungeon("Store");
    }

    public void SwitchToInventoryScreenFromDungeon()
    {
        SwitchToUIScreenFromDungeon("Inventory");
    }

    public void SwitchToHeroesScreenFromDungeon()
    {
        SwitchToUIScreenFromDungeon("Heroes");
    }

    // settings
    public bool isMusicEnabled
    {
        get { return soundManager.MusicEnabled; }

        set
        {
            soundManager.MusicEnabled = value;
            coreCtx.player.isMusicEnabled = value;
            saveFlags.Set(SaveManager.SaveType.Core);
        }
    }

    public bool isSoundsEnabled
    {
        get { return soundManager.SoundsEnabled; }

        set
        {
            soundManager.SoundsEnabled = value;
            coreCtx.player.isSoundEnabled = value;
            saveFlags.Set(SaveManager.SaveType.Core);
        }
    }

    /// <summary>
    /// The getter reads the PlayerPrefs string. An absent key gives an empty string and so reads as
    /// false. The setter writes the preference, then reads it back to pick turning local
    /// notifications on or off.
    /// </summary>
    public bool isLNEnabled
    {
        get { return PlayerPrefs.GetString("AndroidNotifications") == "true"; }

        set
        {
            ANotificationManager.SetEnabled(value);

            if(value)
            {
                PlayerPrefs.SetString("AndroidNotifications", "true");
            }
            else
            {
                PlayerPrefs.SetString("AndroidNotifications", "false");
            }
            coreCtx.player.isLNEnabled = value;
            
            if (PlayerPrefs.GetString("AndroidNotifications") == "true")
            {
                gameNotifications.TurnOnLocalNotifications();
            }
            else
            {
                gameNotifications.TurnOffLocalNotifications();
            }
            
            saveFlags.Set(SaveManager.SaveType.Core);
        }
    }

    /// <summary>
    /// Chooses the camera of the first started context with a camera, checking map, then dungeon,
    /// then UI. If none qualifies, it falls back to Camera.main, which may be null.
    /// </summary>
    public Camera currentMainCamera
    {
        get
        {
            if (mapCtx != null && mapCtx.started && mapCtx.mainCamera != null)
            {
                return mapCtx.mainCamera;
            }

            if (dungeonCtx != null && dungeonCtx.started && dungeonCtx.mainCamera != null)
            {
                return dungeonCtx.mainCamera;
            }

            if (uiCtx != null && uiCtx.started && uiCtx.mainCamera != null)
            {
                return uiCtx.mainCamera;
            }

            return Camera.main;
        }
    }

    /// <summary>
    /// Always reports done. currentContextProgress below likewise always reports 1.
    /// </summary>
    public bool currentContextIsDone
    {
        get
        {
            return true;
        }
    }

    public float currentContextProgress
    {
        get
        {
            return 1.0f;
        }
    }

    /// <summary>
    /// Only NotReachable counts as offline. Carrier and local-network reachability both return
    /// true. With prompt set to false, it checks silently.
    /// </summary>
    public bool CheckInternetConnection(bool prompt = true)
    {
        if (GetNetworkReachability() == NetworkReachability.NotReachable)
        {
            if (prompt)
            {
                StandardDialog.ShowOkDialog(this,
                    Zenmetor.Localization.Strings.GetString("No Internet connection"),
                    Zenmetor.Localization.Strings.GetString("Your device has no Internet connection. Please enable your WiFi or GPRS access to Internet and try again"));
            }
            return false;
        }

        return true;
    }

    public void Handle_FreeGemsTap()
    {
        if (coreCtx.isTutorial)
        {
            StandardDialog.ShowOkDialog(this,
                    Zenmetor.Localization.Strings.GetString("TapJoy unavailable"),
                    Zenmetor.Localization.Strings.GetString("TapJoy disabled in tutorial. Please finish tutorial first."));
        }
        else
        {
            TapjoyHandler.OpenTapjoyInterface(this);
        }
    }

    /// <summary>
    /// True only outside the tutorial and with some network reachability. The setter ignores its
    /// value.
    /// </summary>
    public bool downloadingIsAvaillable
    {
        get { return !coreCtx.isTutorial && GetNetworkReachability() != NetworkReachability.NotReachable; }
        private set { }
    }

    /// <summary>
    /// Returns true when it shows an update dialog. It does nothing in the tutorial or offline. A
    /// required update checked by NeedToQuit leaves only OK, which opens the update URL and quits.
    /// </summary>
    public bool ShowForcedUpdateDlg()
    {
        if (downloadingIsAvaillable)
        {
            if (ForcedUpdate.NeedToQuit())
            {
                // Forced Update requirered
                StandardDialog dlg = StandardDialog.ShowOkDialog(this,
                    Zenmetor.Localization.Strings.GetString("IDS_FORCED_UPDATES_OBSOLETE_TITLE"),
                    Zenmetor.Localization.Strings.GetString("IDS_FORCED_UPDATES_OBSOLETE_TEXT"));

                dlg.ButtonPressed += idButton =>
                {
                    if (idButton == "ok")
                    {
                        Application.OpenURL(ForcedUpdate.GetUpdateURL());
                        Application.Quit();
                    }
                };

                return true;
            }
            // The optional update dialog appears only while the external flag is set. Choosing
            // "no" clears it, so the dialog is not offered again until that flag is set again.
            if (ForcedUpdate.NeedToUpdate() && ExternalComponents.forcedUpdateNeedUpdate)
            {
                List<DialogButtonData> buttons = new List<DialogButtonData>();

                buttons.Add(new DialogButtonData("yes",
                    Zenmetor.Localization.Strings.GetString("IDS_FORCED_UPDATES_DEPRECATED_YES_BTN"),
                    CustomButton.Colour.SEA,
                    CustomButton.Size.wide));

                buttons.Add(new DialogButtonData("no",
                    Zenmetor.Localization.Strings.GetString("IDS_FORCED_UPDATES_DEPRECATED_NO_BTN"),
                    CustomButton.Colour.SEA,
                    CustomButton.Size.wide));

                StandardDialog dlg = StandardDialog.ShowDialog(this, buttons,
                    Zenmetor.Localization.Strings.GetString("IDS_FORCED_UPDATES_DEPRECATED_TITLE"),
                    Zenmetor.Localization.Strings.GetString("IDS_FORCED_UPDATES_DEPRECATED_TEXT"),
                    true);

                dlg.ButtonPressed += idButton =>
                {
                    if ("yes" == idButton)
                    {
                        Application.OpenURL(ForcedUpdate.GetUpdateURL());
                        Application.Quit();
                    }
                    else if ("no" == idButton)
                    {
                        ExternalComponents.forcedUpdateNeedUpdate = false;
                    }
                };

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Marks mission data so the next Update writes it.
    /// </summary>
    public void Handle_MissionChanged(Mission oldMission)
    {
        saveFlags.Set(SaveManager.SaveType.Missions);
    }

    #endregion App data managment

    #region App Singletons

    /// <summary>
    /// Set near the end of Init's setup and cleared by OnDestroy and Restart.
    /// </summary>
    static App _instance;

    public static App Instance()
    {
        return GetInstance<App>(_instance);
    }

    public static bool IsInitialized()
    {
        return null != _instance;
    }

    /// <summary>
    /// Lets holders of an App reference tell whether it is still the live one after a restart.
    /// IsValid(null) is true while no instance is set.
    /// </summary>
    public static bool IsValid(App app)
    {
        return app == _instance;
    }

    /// <summary>
    /// Plain assignment and return, used for every service field. These helpers add no checks or
    /// lazy creation.
    /// </summary>
    public static void SetInstance<T>(ref T field, T value_) where T : class
    {
        field = value_;
    }

    public static T GetInstance<T>(T field)
    {
        return field;
    }

    public DungeonContext dungeonCtx
    {
        get { return GetInstance(_dungeonContext); }
    }

    public MapContext mapCtx
    {
        get { return GetInstance(_mapContext); }
    }

    public CoreContext coreCtx
    {
        get { return GetInstance(_coreContext); }
    }

    public UIContext uiCtx
    {
        get { return GetInstance(_uiContext); }
    }

    /// <summary>
    /// The setter discards its value. _saveMgr is assigned only through SetInstance in Init.
    /// </summary>
    private SaveManager saveMgr
    {
        get { return GetInstance(_saveMgr); }
        set { }
    }

    public UIManager uiManager
    {
        get { return GetInstance(_uiManager); }
        private set { }
    }

    public Camera uiCamera
    {
        get { return GetInstance(_uiCamera); }
        private set { }
    }

    public SoundManager soundManager
    {
        get { return GetInstance(_soundManager); }
        private set { }
    }

    public InputAdapter inputAdapter
    {
        get { return GetInstance(_inputAdapter); }
        private set { }
    }

    public SoundLibrary soundLibrary
    {
        get { return GetInstance(_soundLibrary); }
        private set { }
    }

    /// <summary>
    /// Reads UnityApplication.Instance() on every access instead of a stored field.
    /// </summary>
    public UnityApplication unityApplication
    {
        get { return UnityApplication.Instance(); }
        private set { }
    }

    public QualitySetter quality
    {
        get { return GetInstance(_quality); }
        private set { }
    }

    public GlobalTimers globalTimers
    {
        get { return GetInstance(_globalTimers); }
        private set { }
    }

    public DialogsQueue dialogsQueue
    {
        get { return GetInstance(_dialogsQueue); }
        private set { }
    }

    public TipWindowQueue tipWindowQueue
    {
        get { return GetInstance(_tipWindowQueue); }
        private set { }
    }

    public SocialHandler socialHandler
    {
        get { return GetInstance(_socialHandler); }
        private set { }
    }

    public GameNotifications gameNotifications
    {
        get { return GetInstance(_gameNotifications); }
        private set { }
    }

    public VGPProcessor vgpProcessor
    {
        get { return GetInstance(_vgpProcessor); }
        private set { }
    }

    SaveManager _saveMgr;

    UIManager _uiManager;
    Camera _uiCamera;
    SoundManager _soundManager;
    InputAdapter _inputAdapter;
    SoundLibrary _soundLibrary;

    QualitySetter _quality;

    GlobalTimers _globalTimers;

    DialogsQueue _dialogsQueue;
    TipWindowQueue _tipWindowQueue;

    SocialHandler _socialHandler;
    GameNotifications _gameNotifications;
    VGPProcessor _vgpProcessor;

    #endregion App Singletons

    /// <summary>
    /// Clears the static instance so IsInitialized reports false after this App is destroyed.
    /// </summary>
    void OnDestroy()
    {
        _instance = null;
    }

    /// <summary>
    /// Clears the GameObject cache, then loads the empty scene. That scene load triggers
    /// OnLevelWasLoaded, which also clears the ObjectCache.
    /// </summary>
    public void StartGC()
    {
        GameObjectCache.Reset();
        
        Application.LoadLevel("empty");
    }

    /// <summary>
    /// Waits for Unity to unload unused assets, then forces a managed collection and waits for
    /// finalizers, in that order.
    /// </summary>
    public static IEnumerator ProcessGarbageCollection()
    {
        AsyncOperation async = Resources.UnloadUnusedAssets();

        yield return async;

        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
    }

    void ResetCache()
    {
        ObjectCache.Instance().Clear();
    }

    /// <summary>
    /// Runs after every scene load, including the empty scene from StartGC and Restart.
    /// </summary>
    void OnLevelWasLoaded(int levelIndex)
    {
        ResetCache();
    }

    /// <summary>
    /// The &amp;&amp; chain short-circuits, so DynamicContent is not queried in the tutorial or
    /// offline. It returns true only when content updates exist and neither forced-update check
    /// applies.
    /// </summary>
    public bool CheckForUpdates()
    {
        return downloadingIsAvaillable
            && DynamicContent.CheckForUpdates()
            && !ForcedUpdate.NeedToQuit()
            && !ForcedUpdate.NeedToUpdate();
    }

    /// <summary>
    /// Shuts down the contexts in a fixed order, with map, dungeon and UI before the core context,
    /// then the platform handlers, and finally clears the object cache.
    /// </summary>
    public void Shutdown()
    {
        unityApplication.OnAppPause -= Handle_Interrupt;

        mapCtx.Shutdown();
        dungeonCtx.Shutdown();
        uiCtx.Shutdown();
        gameNotifications.Shutdown();
        coreCtx.Shutdown();
        IAPDIalog.Shutdown();
        PlayHavenHandler.Finish();
        socialHandler.Finish();
        DailyBonusHandler.Finish();
        ResetCache();
    }
   

    /// <summary>
    /// Does nothing when no instance exists. It tears down everything, destroys every Resident
    /// object, resets UnityApplication and the reference data, and boots again from the "Boot"
    /// scene.
    /// </summary>
    public static void Restart()
    {
        if(null != _instance)
        {
            UIFloatingManager.Instance().CleanUp();
            _instance.coreCtx.gameEventManager.Reset();
            _instance.Shutdown();

            Resident[] residents = FindObjectsOfType(typeof(Resident)) as Resident[];

            foreach(Resident resident in residents)
            {
                DestroyImmediate(resident.gameObject);
            }

            Application.LoadLevel("empty");
            UnityApplication.Instance().Restart();
            Reference.Reset();
            _instance = null;
            Application.LoadLevel("Boot");
        }
    }

    /// <summary>
    /// Returns false only when the configured activation mission exists and is not completed.
    /// Before initialization, or without a mission manager or a matching mission, the player counts
    /// as past the initial part.
    /// </summary>
    public static bool UserHasCompletedInitialPart()
    {
        if(!IsInitialized())
            return true;

        if(Instance().coreCtx != null && Instance().coreCtx.missionManager != null)
        {
            Mission m = Instance().coreCtx.missionManager.GetMissionById(Instance().conf.player.serverTimeActivationMission);

            if(m != null)
            {
                if(!m.isCompleted)
                    return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Before the App is initialized, local time is used.
    /// </summary>
    public static bool UseLocalTime()
    {
        return IsInitialized() ? Conf().player.useLocalTime : true;
    }

    public static DateTime GetTrustedCurrentTime()
    {
        if (UseLocalTime())
            return DateTime.UtcNow;

        return ServerTime.GetCurrentUTCTime();
    }

    public static DateTime GetTrustedLocalTime()
    {
        if (UseLocalTime())
            return DateTime.Now;

        return ServerTime.GetCurrentLocalTime();
    }

    /// <summary>
    /// In local-time mode this is always true, because UtcNow is never MinValue. Otherwise a
    /// MinValue from ServerTime counts as no server time.
    /// </summary>
    public static bool IsServerTimeAvailable()
    {
        return GetTrustedCurrentTime() != DateTime.MinValue;
    }


    /// <summary>
    /// The mapper is reset and tagged with the English replacement group first, so English is
    /// always the base. The requested locale's group is then added on top. Example: "de" with no
    /// matching asset falls back to the English path, and Strings.Locale becomes "en".
    /// </summary>
    public static void LoadLocaleMapping(string locale)
    {
        var overridePatern = "Assets/Localization/Replacement/{0}.asset";
        var defaultLocale = "en";
        var defaultAssetPath = string.Format(overridePatern, defaultLocale);

        var bundle = (AssetGroup) AssetBundlesUtils.Load(defaultAssetPath);

        Zenmetor.AssetMapping.AssetMapper.Instance.Reset();

        Zenmetor.AssetMapping.AssetMapper.Instance.TagGroup(bundle);

        var overrideLocale = locale;
        var overrideAssetPath = string.Format(overridePatern, overrideLocale);


        var overrideBundle = (AssetGroup) AssetBundlesUtils.Load(overrideAssetPath);

        if (overrideBundle == null)
        {
            overrideAssetPath = defaultAssetPath;
            overrideLocale = defaultLocale;
        }

        var loader = new Zenmetor.AssetMapping.AssetBundleGroupLoader(overrideAssetPath);

        Zenmetor.AssetMapping.AssetMapper.Instance.AddGroup(loader);

        Zenmetor.Localization.Strings.Locale = overrideLocale;
    }

    /// <summary>
    /// Holds the renderers that TurnOffSceneRenderers disabled, so TurnOnSceneRenderers can restore
    /// exactly those.
    /// </summary>
    private List<Renderer> _rendererActiveCache = new List<Renderer>();

    /// <summary>
    /// Only renderers that were enabled are recorded and disabled, so renderers that were already
    /// off stay off after TurnOnSceneRenderers. Calling this twice without TurnOnSceneRenderers in
    /// between clears the first record.
    /// </summary>
    public void TurnOffSceneRenderers()
    {
        _rendererActiveCache.Clear();

        var renderers = (Renderer[])Object.FindSceneObjectsOfType(typeof(Renderer));

        foreach (var renderer in renderers)
        {
            if (renderer.enabled)
            {
                _rendererActiveCache.Add(renderer);
                renderer.enabled = false;
            }
        }
    }

    /// <summary>
    /// Re-enables the recorded renderers and empties the record, so a second call does nothing.
    /// </summary>
    public void TurnOnSceneRenderers()
    {
        foreach (var renderer in _rendererActiveCache)
        {
            renderer.enabled = true;
        }

        _rendererActiveCache.Clear();
    }

    /// <summary>
    /// Pairs an id with an amount. An amount of -1 marks an item, and any positive amount marks a
    /// currency. Example: ("id", 50) is a currency, ("id") sets -1 and is an item, and an amount of
    /// 0 is neither.
    /// </summary>
    [System.Serializable]
    public class IdAmountPair
    {
        public string id;
        public int amount;
        public IdAmountPair()
        {
        }

        /// <summary>
        /// A pair built with an id alone gets amount -1 and so counts as an item.
        /// </summary>
        public IdAmountPair(string id)
        {
            this.id = id;
            this.amount = -1;
        }

        public IdAmountPair(string id, int amount)
        {
            this.id = id;
            this.amount = amount;
        }

        /// <summary>
        /// Copies both fields from the other pair. Passing null throws a NullReferenceException.
        /// </summary>
        public IdAmountPair(IdAmountPair pair)
        {
            id = pair.id;
            amount = pair.amount;
        }

        public bool IsItem()
        {
            return amount == -1;
        }

        public bool IsCurrency()
        {
            return amount > 0;
        }
    }
}
