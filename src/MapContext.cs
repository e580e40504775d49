/*
 * Runs the map screen. It holds the loaded entities, cached map and hero references, and one
 * MapInteractiveObject per map entity, and connects map entities to the mission manager, the UI
 * and dungeon battles. StartUp records any dungeon result and activates the view processes;
 * Shutdown hides the map UI, tears the view down and returns the chosen encounter.
 * Handle_MapEntitiesReload must run after the entity list changes so links and wrappers match it.
 * DungeonFinished brings battle results back, updating encounters or missions and flagging a full
 * save.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Localization;


public class MapContext : Context
{
    public MapContext.BattleStartInfo battleToResume;
    public FogOfWarBase fogOfWar;
    public EntityList entities;
    public List<EntityConfiguration> configurations;
    /// <summary>
    /// Wrappers that the GetInteractiveObject overloads search; rebuilt by
    /// CollectInteractiveObjects and extended by CreateDynamicEncounter.
    /// </summary>
    public List<MapInteractiveObject> interactiveObjects;
    public Map map;
    public MapHero hero;
    public Token heroToken;
    public MapMine lastMineVisited;

    /// <summary>
    /// Rebuilt on every entity reload so the filters track the current entity list.
    /// </summary>
    public EntityClassFilter<Token> filter_allTokens;
    public EntityClassFilter<Trigger> filter_allTriggers;

    /// <summary>
    /// Set by SetChosenEncounterInfo; returned from Shutdown as the output of this context.
    /// </summary>
    private DungeonInput _chosenEncounterInfo;
    private DungeonOutput _lastEncounterInfo;
    
    /// <summary>
    /// The input passed to StartUp when it was a DungeonOutput; otherwise null.
    /// </summary>
    public DungeonOutput lastEncounterInfo
    {
        get { return _lastEncounterInfo; }
        private set { }
    }
    
    /// <summary>
    /// True when StartUp received any non-null input, even one that is not a DungeonOutput.
    /// </summary>
    public bool startAfterDungeon { get; private set; }

    public MultiTypedList<GameProcess> viewProcesses = new MultiTypedList<GameProcess>();
    public MultiTypedList<GameAction> viewActions = new MultiTypedList<GameAction>();

    public MapContext(App app) : base(app) {}

    /// <summary>
    /// Depends on the camera controller that ActivateView adds and DeactivateView clears, so read
    /// it only while the view is active.
    /// </summary>
    public override Camera mainCamera
    {
        get
        {
            var controller = viewProcesses.Get<MapCameraController>();
            return controller.mainCamera;
        }
    }

    public override string Name()
    {
        return "Map";
    }

    public override void Initialize()
    {
        new MapAction_InitializeContext(this).Start();
    }
    
    #region HANDLERS

    /// <summary>
    /// Order matters. The hero is resolved before its token because the token is found by the hero
    /// id. UpdateLinks runs on every map entity before the wrappers are rebuilt, because wrappers
    /// built from a MapEntity copy its childToken and childTrigger.
    /// </summary>
    public void Handle_MapEntitiesReload()
    {
        // update entity references
        map = entities.Get<Map>();
        hero = entities.Get<MapHero>();
        heroToken = entities.FindEntityByTags<Token>(hero.id);
        heroToken.position = hero.position;
        
        filter_allTokens = new EntityClassFilter<Token>(entities);
        filter_allTriggers = new EntityClassFilter<Trigger>(entities);
        
        foreach (var mapEntity in entities.GetAllOfType<MapEntity>())
        {
            mapEntity.UpdateLinks(this);
        }

        CollectInteractiveObjects();
    }

    #endregion

    /// <summary>
    /// The dungeon result is stored before base.StartUp runs. Example: returning from a battle
    /// passes a DungeonOutput, so lastEncounterInfo is set and startAfterDungeon is true; a first
    /// entry passes null, giving null and false.
    /// </summary>
    public override void StartUp(object inputData)
    {
		_lastEncounterInfo = inputData as DungeonOutput;

        base.StartUp(inputData);

	    startAfterDungeon = (null != inputData);

        ActivateView();

        app.uiCtx.ShowTopBar(true);
        app.uiCtx.ShowOnMapButtonsBar(true);
        app.uiCtx.UpdateButtonsBarState();
        app.uiCtx.ShowOnMapStarsCounter(true);
        Input.multiTouchEnabled = false;
    }

    /// <summary>
    /// The map UI bars are hidden before the base shutdown, and the view is torn down after it.
    /// </summary>
    public override object Shutdown()
    {
        app.uiCtx.ShowTopBar(false);
        app.uiCtx.ShowOnMapButtonsBar(false);
        app.uiCtx.ShowOnMapStarsCounter(false);

        base.Shutdown();

        DeactivateView();

        // we don't need it in memory right now, lets free some
        app.uiCtx.TEMP_UnloadOnMapAtlasTexture();

        return _chosenEncounterInfo;
    }
    
    public DungeonInput GetLastChosenEncounterInfo()
    {
        return _chosenEncounterInfo;
    }

    /// <summary>
    /// Every process is added and started before the activation action starts.
    /// </summary>
    private void ActivateView()
    {
        // create & start view processes
        viewProcesses.Add(new MapEventsResolver(this));
        viewProcesses.Add(new MapTriggersSpectator(this));
        viewProcesses.Add(new MapInputResolver(this));
        viewProcesses.Add(new MapOrdersResolver(this));
        viewProcesses.Add(new MapCameraController(this));
        viewProcesses.Add(new MapAchievementsWindowController(this));

        foreach (var proc in viewProcesses.GetAll())
        {
            proc.Start();
        }

        new MapAction_ActivateView(this).Start();
    }

    /// <summary>
    /// The deactivation action starts first. Running actions are then terminated before the
    /// processes, and both lists are cleared so the next ActivateView starts from empty lists.
    /// </summary>
    public void DeactivateView()
    {
        // terminate all running actions & processes
        new MapAction_DeactivateView(this).Start();
        
        foreach (var action in viewActions.GetAll())
        {
            action.Terminate();
        }

        foreach (var proc in viewProcesses.GetAll())
        {
            proc.Terminate();
        }

        viewProcesses.Clear();
        viewActions.Clear();
    }

    /// <summary>
    /// Replaces the wrapper list with one new MapInteractiveObject per MapEntity and logs how long
    /// this took. The entity links must already be current.
    /// </summary>
    public void CollectInteractiveObjects()
    {
        float timeStart = Time.realtimeSinceStartup;

        if (interactiveObjects != null && interactiveObjects.Count > 0)
        {
            interactiveObjects.Clear();
        }

        interactiveObjects = new List<MapInteractiveObject>();

        var list = entities.GetAllOfType<MapEntity>();
        foreach (var mapEntity in list)
        {
            interactiveObjects.Add(new MapInteractiveObject(this, mapEntity));
        }

        Debug.Log("Collecting " + interactiveObjects.Count + " interactive objects took " + (Time.realtimeSinceStartup - timeStart).ToString() + " seconds.");
    }

    /// <summary>
    /// Linear search; returns the first wrapper whose token matches, or null. The two overloads
    /// below work the same way for the entity and the trigger.
    /// </summary>
    public MapInteractiveObject GetInteractiveObject(Token token)
    {
        return interactiveObjects.Find(i => { return i.token == token; });
    }

    public MapInteractiveObject GetInteractiveObject(MapEntity entity)
    {
        return interactiveObjects.Find(i => { return i.mapEntity == entity; });
    }
    
    public MapInteractiveObject GetInteractiveObject(Trigger trigger)
    {
        return interactiveObjects.Find(i => { return i.trigger == trigger; });
    }

    /// <summary>
    /// Builds an encounter, a token and a trigger for a battle and registers a wrapper for them.
    /// Example: an empty target id with encounter id "orc" gives "orc_token", "orc_trigger" and
    /// "orc_encounter". A target id "t1" gives token "t1", "t1_encounter" and "t1_trigger".
    /// </summary>
    public MapInteractiveObject CreateDynamicEncounter(BattleInfo info, Vector3 position, string targetTokenId)
    {
        string tokenId, triggerId, encounterId;
        if (targetTokenId == string.Empty)
        {
            tokenId = info.encounterId + "_token";
            triggerId = info.encounterId + "_trigger";
            encounterId = info.encounterId + "_encounter";
        }
        else
        {
            tokenId = targetTokenId;
            encounterId = targetTokenId + "_encounter";
            triggerId = targetTokenId + "_trigger";
        }


        var encounter = new MapEncounter();
        encounter.Configure(new MapEncounter.Configuration()
        {
            id = encounterId,
            tags = new string[] { targetTokenId },
            outterEntityId = "",
            battleId = info.battleRef.id,
        });
        entities.Add(encounter);
		
		var prefabPath = "Entities/Map/Buildings/Map_mine_test";
        var token = new Token();
        // The token and the trigger are tagged with the encounter id, which is how
        // MapEntity.UpdateLinks finds them.
        token.Configure(new Token.Configuration()
        {
            id = tokenId,
            tags = new string[] { encounterId },
            outterEntityId = encounterId,
            type = Token.TokenType.SpawnedFromPrefab,
            prefabPath = prefabPath,
            location = new Location
            {
                scale = 1,
                position = position
            }
        });
        // The token is bound to the scene before it is added. The trigger then copies the token's
        // resulting location so it sits on the token.
        token.BindToScene();
        token.rotation = Quaternion.identity;
        entities.Add(token);

        var trigger = new Trigger();
        trigger.Configure(new Trigger.Configuration()
        {
            id = triggerId,
            tags = new string[] { encounterId },
            outterEntityId = encounterId,
            location = new Location(token.GetLocation())
        });
        entities.Add(trigger);

        // Links must be set before the wrapper is built so the wrapper picks up the new token and
        // trigger.
        encounter.UpdateLinks(this);
        interactiveObjects.Add(new MapInteractiveObject(this, encounter));

        // The last element is the wrapper just added, because the list is non-empty after the Add.
        return interactiveObjects.Count == 0 ? null : interactiveObjects[interactiveObjects.Count - 1];
    }

    /// <summary>
    /// Returns without doing anything for null, for serialized wrappers and for wrappers not in the
    /// list. Otherwise it removes the token from the scene and from the entities, then the trigger
    /// and the entity, and finally the wrapper.
    /// </summary>
    public void DestroyInteractiveObject(MapInteractiveObject obj)
    {
        if (obj == null)
        {
            return;
        }

        //MapInteractiveObject will own the instance it serialized
        if (obj.shouldSerialize)
        {
            return;
        }

        if (interactiveObjects.IndexOf(obj) == -1)
        {
            return;
        }

        if (obj.token != null)
        {
            obj.token.RemoveFromScene();
            entities.Remove(obj.token);
        }
        
        if (obj.trigger != null)
        {
            entities.Remove(obj.trigger);
        }

        if (obj.mapEntity != null)
        {
            entities.Remove(obj.mapEntity);
        }

        interactiveObjects.Remove(obj);
    }

    #region ENCOUNTER INFO

    /// <summary>
    /// The stored input is what Shutdown later returns.
    /// </summary>
    public void SetChosenEncounterInfo(BattleInfo info, BattleTransitionInfo battleTransitionInfo_)
    {
        _chosenEncounterInfo = new DungeonInput() { battle = info, battleTransitionInfo = battleTransitionInfo_ };
    }

    public void SetChosenEncounterInfo(BattleInfo info)
    {
        SetChosenEncounterInfo(info, null);
    }

    /// <summary>
    /// The mission manager is notified first. When no mission uses the battle, only a won battle
    /// from a map encounter updates that encounter: it records the defeat time and clears the
    /// mission lock. When a mission uses the battle, the code registers analytics, may fire the
    /// required-mission event, and conquers a mine tagged with the mission target on a win.
    /// </summary>
    public void DungeonFinished(DungeonOutput dungeonOut)
    {
        missionManager.OnEncounterFinished(dungeonOut);

        var mission = missionManager.FindMissionByBattleId(dungeonOut.battleVisited.battleId);
        if (null == mission)
        {
            if ((dungeonOut.battleVisited.MapEncounterId != string.Empty) && (dungeonOut.battleResult == BattleResult.Win))
            {
                var mapEncounter = entities.Get<MapEncounter>(dungeonOut.battleVisited.MapEncounterId);
                if (null == mapEncounter)
                {
                    // Returning here also skips the notification reset and the save flag below.
                    return;
                }

                mapEncounter.lastDefeatTime = app.globalTimers.CurrentTime();
                mapEncounter.isLockedByMission = false;
            }
        }
        else
        {
            app.coreCtx.analytics.RegisterVillageBattleResult(mission.reference.village, dungeonOut.battleResult);

            if (mission.id == app.uiCtx.GetConfigItem().eventRequireMissionCompleted)
            {
                app.coreCtx.gameEventManager.HandleRequiredMissionCompleted();
            }

            MapMine mine = entities.FindEntityByTags<MapMine>(mission.targetEntityId);
            if (null != mine && dungeonOut.battleResult == BattleResult.Win)
            {
                mine.Conquer(this);
            }
        }

        app.gameNotifications.ResetLocalNotifications();
		app.saveFlags.Set(SaveManager.SaveType.All);
    }

    #endregion

    /// <summary>
    /// Unblocks every blocker, then raises the UI item unlock level to the computed maximum. It
    /// never lowers that level.
    /// </summary>
    public void UnblockAllBlockers()
    {
        var blockersCollection = entities.GetAllOfType<MapBlocker>();
        if (null == blockersCollection)
        {
            return;
        }

        foreach (var blocker in blockersCollection)
        {
            blocker.Unblock();
        }

        int maxItemsUnlockLevel = GetMaxUnlockedItemsLevel();
        if (app.uiCtx.itemUnlockedLevel < maxItemsUnlockLevel)
        {
            app.uiCtx.itemUnlockedLevel = maxItemsUnlockLevel;
        }
    }

    public void UnblockBlocker(string blockerId)
    {
        var blocker = entities.Get<MapBlocker>(blockerId);
        if (null == blocker)
        {
            return;
        }

        blocker.Unblock();

        int maxItemsUnlockLevel = GetMaxUnlockedItemsLevel();
        if (app.uiCtx.itemUnlockedLevel < maxItemsUnlockLevel)
        {
            app.uiCtx.itemUnlockedLevel = maxItemsUnlockLevel;
        }
    }

    /// <summary>
    /// Takes the highest unlock level among unblocked blockers and adds one. Example: unblocked
    /// levels 0 and 2 give 3; with no blocker unblocked the result is 1.
    /// </summary>
    public int GetMaxUnlockedItemsLevel()
    {
        int itemsMaxLevelToUnlock = 0;

        var blockersCollection = entities.GetAllOfType<MapBlocker>();
        foreach (var blocker in blockersCollection)
        {
            if (!blocker.isBlocked && blocker.GetCfg().itemsUnlockLevel > itemsMaxLevelToUnlock)
            {
                itemsMaxLevelToUnlock = blocker.GetCfg().itemsUnlockLevel;
            }
        }
        
        return itemsMaxLevelToUnlock + 1;// because unlockLvl from map blocker is an index;
    }

    /// <summary>
    /// The token takes each flag on its own, while the trigger is enabled only when both flags are
    /// true. Example: visible false and enabled true gives a hidden, interactive token and a
    /// disabled trigger.
    /// </summary>
    public void SetEncounterState(MapEncounter encounter, bool visible, bool enabled)
    {
        Token token = entities.FindEntityByTags<Token>(encounter.id);
        if (null != token)
        {
            token.interactive = enabled;
            token.visible = visible;
        }

        Trigger trigger = entities.FindEntityByTags<Trigger>(encounter.id);
        if (null != trigger)
        {
            trigger.enabled = enabled && visible;
        }
    }
    
    /// <summary>
    /// Places a timer prefab 11 units above the entity's token and starts it on the entity's map
    /// timer id. No reference to the instance is kept here.
    /// </summary>
    public void AddTimerVisual(MapEntity entity)
    {
        if (null == entity.childToken)
        {
            return;
        }

        string timerId = entity.GetMapTimerId(this);

        GameObject go = GameObjectCache.Instantiate(AssetBundlesUtils.LoadPrefab(App.uiPath + "MapTimestamp"));
        Vector3 pos = entity.childToken.position;
        var go_transform = go.GetComponent<Transform>();
        go_transform.position = pos + new Vector3(0.0f,11.0f,0.0f);

        TimerTicker ticker = go.GetComponent<TimerTicker>();
        ticker.Init(timerId);
    }

    /// <summary>
    /// Shows the stars prefab 9 units above the token. It is skipped when there is no token, no
    /// camera controller or no camera. The rating is truncated by the int cast, so 2.7 becomes 2.
    /// </summary>
    public void AddStarsVisual(MapEntity entity, int stars, MissionDifficulty relativeDifficulty, float diffcultyRating)
    {
        if (null == entity.childToken)
        {
            return;
        }

        MapCameraController cameraController = viewProcesses.Get<MapCameraController>();
        if (cameraController == null)
        {
            return;
        }

        Camera camera = cameraController.mainCamera;
        if (camera == null)
        {
            return;
        }

        GameObject go = GameObjectCache.Instantiate(AssetBundlesUtils.LoadPrefab(App.uiPath + "MapStarsVisual"));
        Vector3 pos = entity.childToken.position;
        var go_transform = go.GetComponent<Transform>();
        go_transform.position = pos + new Vector3(0.0f, 9.0f, 0.0f);

        MapStarsVisual starVisual = go.GetComponent<MapStarsVisual>();
        starVisual.Initialize(stars, relativeDifficulty, (int)diffcultyRating);
    }

    /// <summary>
    /// Viewport bounds are exclusive, so a hero exactly on a screen edge counts as off screen.
    /// </summary>
    public bool IsHeroOnScreen()
    {
        var controller = viewProcesses.Get<MapCameraController>();
        var pos = controller.mainCamera.WorldToViewportPoint(heroToken.position);
        return pos.x < 1 && pos.x > 0 && pos.y < 1 && pos.y > 0;
    }

    /// <summary>
    /// Refreshes the target entity's visuals; only encounters also get the stars display.
    /// </summary>
    public void HandleMissionCooldown(Mission mission)
    {
        MapEntity entity = entities.GetLooseType<MapEntity>(mission.targetEntityId);
        if (null == entity)
        {
            return;
        }

        UpdateMapEntityVisualState(entity);
        
        if (entity is MapEncounter)
        {
            AddStarsVisual(entity, mission.stars, mission.relativeDifficulty, mission.difficultyRating);
        }
    }

    public void UpdateMapEntityVisualState(MapEntity entity)
    {
        var obj = GetInteractiveObject(entity);
        if (null != obj)
        {
            obj.UpdateVisualState();
        }
    }

    /// <summary>
    /// Refreshes both the previous and the new target of the easiest mission so the easy highlight
    /// moves from one to the other.
    /// </summary>
    public void UpdateEasiestMissionVisual(Mission oldMission, Mission newMission)
    {
        var oldEntity = entities.GetLooseType<MapEntity>(oldMission.targetEntityId);
        var newEntity = entities.GetLooseType<MapEntity>(newMission.targetEntityId);

        UpdateMapEntityVisualState(oldEntity);
        UpdateMapEntityVisualState(newEntity);
    }

    /// <summary>
    /// Adds one overtake reminder per mine whose overtake timer is running. It adds at most one
    /// grab reminder, for the mine whose running grab timer has the most time left. Example: grab
    /// timers with 5 and 20 minutes left give a single reminder at 20 minutes.
    /// </summary>
    public void AddMineLocalNotifications(List<GameNotifications.LocalNotification> notifications)
    {
        List<MapMine> mines = new List<MapMine>(entities.GetAllOfType<MapMine>());

        // mine could be grabbed only once
        TimeSpan longestTimeLeft = new TimeSpan(0L);
        MapMine mostAbandonedMine = null;

        foreach (var mine in mines)
        {
            bool timerFinished;
            bool timerPresent = (TimerState.NotPresent != app.globalTimers.CheckTimer(mine.GetOvertakeTimerId(), out timerFinished));
            // Finished or missing timers get no reminder; TimeSpan.MinValue from TimeLeft is treated
            // as no time and skipped.
            if (timerPresent && !timerFinished)
            {
                TimeSpan timeSpan = app.globalTimers.TimeLeft(mine.GetOvertakeTimerId());
                if (timeSpan == TimeSpan.MinValue)
                {
                    continue;
                }

                var notif = new GameNotifications.LocalNotification(timeSpan, Strings.GetString("IDS_MINE_OVERTAKE_NOTIFICATION"), LocalNotificationType.MINE_OVERTAKE);
                notifications.Add(notif);
            }

            timerPresent = (TimerState.NotPresent != app.globalTimers.CheckTimer(mine.GetGrabTimerId(), out timerFinished));
            if (timerPresent && !timerFinished)
            {
                TimeSpan timeLeft = app.globalTimers.TimeLeft(mine.GetGrabTimerId());
                // The comparison is strict, so a tie keeps the earlier mine, and a timer with zero
                // time left is never chosen.
                if (longestTimeLeft.Ticks < timeLeft.Ticks)
                {
                    longestTimeLeft = timeLeft;
                    mostAbandonedMine = mine;
                }
            }
        }

        if (null != mostAbandonedMine)
        {
            TimeSpan timeSpan = app.globalTimers.TimeLeft(mostAbandonedMine.GetGrabTimerId());
            if (timeSpan == TimeSpan.MinValue)
            {
                return;
            }

            var notif = new GameNotifications.LocalNotification(timeSpan, Strings.GetString("IDS_MINE_GRAB_NOTIFICATION"), LocalNotificationType.MINE_GRAB);
            notifications.Add(notif);
        }
    }



    /// <summary>
    /// Describes a battle to resume: the context, an optional battle, its mission and a stage
    /// number.
    /// </summary>
    public class BattleStartInfo
    {
        public MapContext ctx;
        public BattleInfo? battle;
        public Mission mission;
        public int stage;
    }
}
