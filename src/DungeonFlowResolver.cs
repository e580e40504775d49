using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The way through a dungeon: the rooms the stages lead through in order, the room the party is
/// in, and the spawns, formations, rally points, corridors and camera poses of each room.
/// </summary>
public class DungeonFlowResolver : GameProcess
{
    private DungeonContext _ctx;

    public DungeonFlowResolver(DungeonContext ctx)
    {
        _ctx = ctx;
    }

    /// <summary>
    /// Ids of the rooms in the order the party goes through them.
    /// </summary>
    public List<string> roomSequence
    {
        get { throw new System.NotImplementedException(); }
    }

    public int currentRoomIndex
    {
        get { throw new System.NotImplementedException(); }
    }

    public string currentRoomId
    {
        get { throw new System.NotImplementedException(); }
    }

    public string nextRoomId
    {
        get { throw new System.NotImplementedException(); }
    }

    /// <summary>
    /// Orders the rooms the stages lead through (the intro's entry room, then each transition's target room).
    /// </summary>
    public void BuildDungeonFlow(List<DungeonStage> stages)
    {
        throw new System.NotImplementedException();
    }

    public void MoveTowardNextRoom()
    {
        throw new System.NotImplementedException();
    }

    public DungeonRoom GetCurrentRoom()
    {
        throw new System.NotImplementedException();
    }

    public DungeonRoom GetRoomNextToCurrent()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// The corridor between the two rooms, or null when they join directly.
    /// </summary>
    public DungeonCorridor GetCorridorForRoomsSpecified(DungeonRoom from, DungeonRoom to)
    {
        throw new System.NotImplementedException();
    }

    public RoomViewController GetRoomController(DungeonRoom room)
    {
        throw new System.NotImplementedException();
    }

    public IntroViewController GetIntroViewController(DungeonRoom room)
    {
        throw new System.NotImplementedException();
    }

    public TransitionViewController GetTransitionController(DungeonCorridor corridor)
    {
        throw new System.NotImplementedException();
    }

    public GameAction GetRoomCameraAnimationAction(DungeonRoom room, DungeonAction_AnimateRoomCamera.Direction direction)
    {
        throw new System.NotImplementedException();
    }

    public Spawn[] GetCurrentEntryFormationDefault()
    {
        throw new System.NotImplementedException();
    }

    public Spawn[] GetCurrentEntryFormationFromSpecifiedRoom(string prevRoomId)
    {
        throw new System.NotImplementedException();
    }

    public Spawn[] GetCurrentEnterFormationDefault()
    {
        throw new System.NotImplementedException();
    }

    public Spawn[] GetCurrentEnterFormationByTag(string tag)
    {
        throw new System.NotImplementedException();
    }

    public Spawn[] GetCurrentEnterFormationForSpecifiedRoom(string prevRoomId)
    {
        throw new System.NotImplementedException();
    }

    public Spawn[] GetEntryFormationForRoomNextToCurrent()
    {
        throw new System.NotImplementedException();
    }

    public Spawn[] GetExitFormationToNextRoom()
    {
        throw new System.NotImplementedException();
    }

    public Spawn[] GetExitFormationToSpecifiedRoom(string roomId)
    {
        throw new System.NotImplementedException();
    }

    public Spawn[][] GetHeroesDirectPathToNextRoom()
    {
        throw new System.NotImplementedException();
    }

    public Spawn[][] GetHeroesDirectPathToSpecifiedRoom(string roomId)
    {
        throw new System.NotImplementedException();
    }

    public Spawn[] GetResurrectionFormationForCurrentRoom()
    {
        throw new System.NotImplementedException();
    }

    public Spawn GetEnemyBossSpawnForSpecifiedRoom(DungeonRoom room)
    {
        throw new System.NotImplementedException();
    }

    public Spawn[] GetEnemyPreSpawnsForSpecifiedRoom(DungeonRoom room, string tag)
    {
        throw new System.NotImplementedException();
    }

    public Spawn[] GetEnemyWaveSpawnsForSpecifiedRoom(DungeonRoom room)
    {
        throw new System.NotImplementedException();
    }

    public Spawn[] GetEnemyWaveSpawnsForSpecifiedRoom(DungeonRoom room, string tag)
    {
        throw new System.NotImplementedException();
    }

    public Spawn[] GetEnemyInstantSpawnsForSpecifiedRoom(DungeonRoom room, string tag)
    {
        throw new System.NotImplementedException();
    }

    public string RevalidateActualPreSpawnTag(DungeonRoom room, string tag)
    {
        throw new System.NotImplementedException();
    }

    public string RevalidateActualWaveSpawnTag(DungeonRoom room, string tag)
    {
        throw new System.NotImplementedException();
    }

    public string RevalidateActualInstantSpawnTag(DungeonRoom room, string tag)
    {
        throw new System.NotImplementedException();
    }

    public Area GetRallyPointForSpecifiedWaveSpawn(Spawn spawn)
    {
        throw new System.NotImplementedException();
    }

    public Area[] GetRallyPointsInAreaForSpecifiedRoom(DungeonRoom room)
    {
        throw new System.NotImplementedException();
    }

    public Area[] GetAOESpawnsForCurrentRoom()
    {
        throw new System.NotImplementedException();
    }

    public Area GetBorderObstaclesForSpecifiedRoom(DungeonRoom room)
    {
        throw new System.NotImplementedException();
    }

    public Spawn GetLootForSpecifiedRoom(DungeonRoom room)
    {
        throw new System.NotImplementedException();
    }

    public Spawn[] GetTreasureSpawnsForSpecifiedCorridor(DungeonCorridor corridor)
    {
        throw new System.NotImplementedException();
    }

    public void SampleViewCameraForSpecifiedRoom(DungeonRoom room, out Vector3 position, out Quaternion rotation)
    {
        throw new System.NotImplementedException();
    }

    public void SampleViewCameraForSpecifiedRoom(string roomId, out Vector3 position, out Quaternion rotation)
    {
        throw new System.NotImplementedException();
    }

    public void SampleCameraForIntroAnimation(DungeonRoom room, out Vector3 position, out Quaternion rotation)
    {
        throw new System.NotImplementedException();
    }

    public void SampleCameraForTransition(DungeonCorridor corridor, out Vector3 position, out Quaternion rotation, float time)
    {
        throw new System.NotImplementedException();
    }

    public Spawn[][] SampleIntroFormationRun(DungeonRoom room)
    {
        throw new System.NotImplementedException();
    }

    public Spawn[] SampleTransitionFormation(DungeonCorridor corridor, float time)
    {
        throw new System.NotImplementedException();
    }

    public Spawn[][] SampleTransitionFormationRun(DungeonCorridor corridor)
    {
        throw new System.NotImplementedException();
    }
}
