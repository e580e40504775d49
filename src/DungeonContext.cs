using UnityEngine;

/// <summary>
/// Dungeon (battle) context: the battle being fought, the entities of its encounter and the
/// processes that run it. StartUp takes a DungeonInput; Shutdown hands a DungeonOutput to the map.
/// </summary>
public class DungeonContext : Context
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

    public override void StartUp(object inputData)
    {
        throw new System.NotImplementedException();
    }

    public override object Shutdown()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Screen position (UI camera space) of a point of the dungeon.
    /// </summary>
    public Vector3 WorldToUIPosition(Vector3 position)
    {
        return UnityUtils.GameToUI(mainCamera, position);
    }

    public string GetMessage(TypeMessage type)
    {
        throw new System.NotImplementedException();
    }

    public DungeonOutput GetDungeonOutput(BattleResult result)
    {
        return new DungeonOutput { battleVisited = currentBattle, battleResult = result, goToEventUI = goToEventUI };
    }

    public int GetHeroReviveHardPriceForCurrentBattle()
    {
        throw new System.NotImplementedException();
    }

    public int GetPartyReviveHardPriceForCurrentBattle()
    {
        throw new System.NotImplementedException();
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
        throw new System.NotImplementedException();
    }

    public void Restart()
    {
        throw new System.NotImplementedException();
    }
}
