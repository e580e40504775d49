using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Localization;

/// <summary>
/// Dungeon (battle) context: the battle being fought, the entities of its encounter and the
/// processes that run it. StartUp takes a DungeonInput; Shutdown hands a DungeonOutput to the map.
/// The entities come from the entity configurations exported for the battle's scene (sceneId);
/// the stages of the battle are those tagged with its encounter's id. While the scene loads and
/// the battle is precached the loading splash shows this context's progress.
/// </summary>
public class DungeonContext : Context, IContextAsyncOperation
{
    /// <summary>
    /// Kinds of text the context formats for the dungeon's on-screen messages.
    /// </summary>
    public enum TypeMessage
    {
        WAVE
    }

    public MultiTypedList<GameProcess> processes = new MultiTypedList<GameProcess>();
    public EntityList entities;
    public EntityClassFilter<Token> filter_allTokens;

    /// <summary>
    /// The encounter entity whose tag marks the stages of this battle.
    /// </summary>
    public DungeonEncounter encounter;

    /// <summary>
    /// Set when the player leaves for the event screen; handed to the map with the output.
    /// </summary>
    public bool goToEventUI;

    private int _revivesPerformed;
    private DungeonInput _input;
    private BattleResult _battleResult;
    private List<EntityConfiguration> _configurations;
    private GameAction _loading;
    private ActionSequence _stagesSequence;
    private float _loadingProgress;
    private bool _loadingFinished;

    public BattleInfo currentBattle { get; private set; }
    public bool isInMission { get; private set; }
    public bool isEventBattle { get; private set; }
    public int eventDifficulty { get; private set; }

    /// <summary>
    /// The loot-table reward of this run is kept for a later event battle instead of given now.
    /// </summary>
    public bool possibleLootPosponed { get; private set; }

    public DungeonContext(App app) : base(app) {}

    public override string Name()
    {
        return "Dungeon";
    }

    /// <summary>
    /// The camera of the DungeonCameraController, so only valid while the processes run.
    /// </summary>
    public override Camera mainCamera
    {
        get { return processes.Get<DungeonCameraController>().mainCamera; }
    }

    /// <summary>
    /// Starts with no entities; a battle's StartUp fills them.
    /// </summary>
    public override void Initialize()
    {
        entities = new EntityList();
        filter_allTokens = new EntityClassFilter<Token>(entities);
    }

    /// <summary>
    /// Done once the scene is loaded, the battle precached and its stages started.
    /// </summary>
    public bool isDone
    {
        get { return _loadingFinished; }
    }

    public float progress
    {
        get { return _loadingProgress; }
    }

    /// <summary>
    /// Builds the battle's entities, then loads its scene behind the splash, binds the tokens,
    /// starts the processes, precaches one step a frame and starts the stages.
    /// </summary>
    public override void StartUp(object inputData)
    {
        if (_started)
        {
            return;
        }

        _input = inputData as DungeonInput;
        base.StartUp(inputData);

        currentBattle = _input.battle;
        BattleTransitionInfo transition = _input.battleTransitionInfo;
        isEventBattle = transition != null && transition.isEvent;
        eventDifficulty = transition != null ? transition.eventDifficulty : 0;
        possibleLootPosponed = transition != null && transition.possibleLootPosponed;
        isInMission = null != missionManager.FindMissionByBattleId(currentBattle.battleId);
        goToEventUI = false;
        _revivesPerformed = 0;
        // A battle left any other way than by giving it up is won (the outro reports the win).
        _battleResult = BattleResult.Win;
        _loadingProgress = 0;
        _loadingFinished = false;

        CreateEntities();

        var loading = new ActionSequence();
        loading.Add(new ActionLoadLevel(currentBattle.sceneId, this, ActionLoadLevel.WaitType.WAIT_SCENE, true));
        // The wait lets the loaded scene's objects be found.
        loading.Add(new ActionWait1Frame());
        foreach (var token in filter_allTokens.Get().ToArray())
        {
            loading.Add(new ActionSpawnToken(token));
        }
        loading.Add(new ActionCall(() =>
        {
            StartProcesses();
            _loadingProgress = 0.2f;
        }));
        loading.Add(new ActionWait1Frame());
        loading.Add(new ActionCall(Precache));
        _loading = loading;
        loading.Start();
    }

    /// <summary>
    /// Returns the battle's output for the map (null when no battle was running).
    /// </summary>
    public override object Shutdown()
    {
        if (!_started)
        {
            return null;
        }

        base.Shutdown();

        if (_loading != null)
        {
            _loading.Terminate();
            _loading = null;
        }

        foreach (var process in processes.GetAll())
        {
            process.Terminate();
        }
        processes.Clear();
        _stagesSequence = null;

        foreach (var token in filter_allTokens.Get().ToArray())
        {
            token.RemoveFromScene();
        }
        Initialize();
        encounter = null;

        app.inCombat = false;

        return GetDungeonOutput(_battleResult);
    }

    /// <summary>
    /// One entity for each configuration exported for the battle's scene; the encounter is the
    /// one the battle names.
    /// </summary>
    private void CreateEntities()
    {
        Initialize();
        Factory.LoadEntityConfigurationList(out _configurations, currentBattle.sceneId);
        foreach (var conf in _configurations)
        {
            entities.Add(Factory.CreateEntityByConfiguration(conf));
        }

        encounter = entities.Get<DungeonEncounter>(currentBattle.encounterId);
    }

    /// <summary>
    /// Processes are made in the order their constructors look each other up, started in the same
    /// order, and the stages are built at once so that a shutdown always finds them.
    /// </summary>
    private void StartProcesses()
    {
        processes.Add(new DungeonFlowResolver(this));
        processes.Add(new DungeonCameraController(this));
        processes.Add(new ActorsResolver(this));
        processes.Add(new ActorsSpawner(this, currentBattle));
        processes.Add(new DungeonPathfindingResolver(this));
        processes.Add(new DungeonSpawnResolver(this));
        processes.Add(new DungeonStagesResolver(this));
        processes.Add(new DungeonLootResolver(this));
        processes.Add(new DungeonStatisticsResolver(this));
        processes.Add(new CombatInputResolver(this));
        processes.Add(new TransitionInputResolver(this));
        processes.Add(new DungeonEventsResolver(this));
        processes.Add(new DungeonPrecacheResolver(this));

        foreach (var process in processes.GetAll())
        {
            process.Start();
        }

        var stagesResolver = processes.Get<DungeonStagesResolver>();
        stagesResolver.CreateStages();
        _stagesSequence = stagesResolver.CreateStagesSequence();
    }

    /// <summary>
    /// Runs the precache steps one a frame, then readies the combat and starts the stages.
    /// </summary>
    private void Precache()
    {
        processes.Get<DungeonLootResolver>().InitLootForCombats();

        var precache = processes.Get<DungeonPrecacheResolver>();
        precache.Init();

        var steps = new ActionSequence();
        int amount = precache.amountSteps;
        for (int i = 0; i < amount; i++)
        {
            int step = i;
            steps.Add(new ActionCall(() =>
            {
                precache.NextStep(step);
                _loadingProgress = 0.2f + 0.7f * (step + 1) / amount;
            }));
            steps.Add(new ActionWait1Frame());
        }

        steps.Add(new ActionCall(() =>
        {
            precache.Clear();
            processes.Get<DungeonPathfindingResolver>().CalculateAllLargeFields();
            processes.Get<CombatInputResolver>().CreateCombatUI();
            _loadingProgress = 1;
        }));
        steps.Add(new ActionWait1Frame());
        steps.Add(new ActionCall(() =>
        {
            _loading = null;
            _loadingFinished = true;
            app.soundManager.PlayMusicByID("BattleMusic");
            _stagesSequence.Start();
        }));

        _loading = steps;
        steps.Start();
    }

    /// <summary>
    /// Screen position (UI camera space) of a point of the dungeon.
    /// </summary>
    public Vector3 WorldToUIPosition(Vector3 position)
    {
        return UnityUtils.GameToUI(mainCamera, position);
    }

    /// <summary>
    /// The localized word the message starts with (e.g. "Wave" before the wave's number).
    /// </summary>
    public string GetMessage(TypeMessage type)
    {
        switch (type)
        {
            case TypeMessage.WAVE:
                return Strings.GetString("Wave");
        }
        return string.Empty;
    }

    public DungeonOutput GetDungeonOutput(BattleResult result)
    {
        return new DungeonOutput { battleVisited = currentBattle, battleResult = result, goToEventUI = goToEventUI };
    }

    /// <summary>
    /// The battle's price, between its minimum and maximum, for the revives already bought in this
    /// battle.
    /// </summary>
    public int GetHeroReviveHardPriceForCurrentBattle()
    {
        return GetRevivePrice(currentBattle.battleRef.reviveHeroHardMin, currentBattle.battleRef.reviveHeroHardMax);
    }

    public int GetPartyReviveHardPriceForCurrentBattle()
    {
        return GetRevivePrice(currentBattle.battleRef.revivePartyHardMin, currentBattle.battleRef.revivePartyHardMax);
    }

    /// <summary>
    /// The first revive costs the minimum; each one bought since doubles the price, up to the
    /// maximum.
    /// </summary>
    private int GetRevivePrice(int min, int max)
    {
        int price = min;
        for (int i = 0; i < _revivesPerformed && price < max; i++)
        {
            price *= 2;
        }
        return Mathf.Min(price, max);
    }

    /// <summary>
    /// Records one more revive bought in this battle.
    /// </summary>
    public void RevivePerformed()
    {
        ++_revivesPerformed;
    }

    /// <summary>
    /// Gives the battle up: it counts as lost and the map is opened.
    /// </summary>
    public void Retreat()
    {
        RetreatPreparation();
        app.SwitchToMapScreenFromDungeon();
    }

    /// <summary>
    /// Settles the given-up battle before the dungeon is left for another screen.
    /// </summary>
    public void RetreatPreparation()
    {
        _battleResult = BattleResult.Lose;
        app.mapCtx.DungeonFinished(GetDungeonOutput(_battleResult));
    }

    /// <summary>
    /// The lost battle is settled as given up, then the same battle starts again behind the splash.
    /// </summary>
    public void Restart()
    {
        RetreatPreparation();

        DungeonInput input = _input;
        LoadingSplashRotator.RotateLoadingScreen(LoadingTipRef.Context.DUNGEON, currentBattle.battleRef.loadingTags, currentBattle.battleRef.loadingKey);
        new ActionLoadingSplashTurnOn(() =>
        {
            Shutdown();
            app.StartGC();
            StartUp(input);
        }).Start();
    }
}
