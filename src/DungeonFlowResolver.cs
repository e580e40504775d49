using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The way through a dungeon: the rooms the stages lead through in order, the room the party is
/// in, and the spawns, formations, rally points, corridors and camera poses of each room.
/// The points of a room are the Spawn and Area entities lying in it (outterEntityId is the room's
/// id), told apart by their tags: hero formation slots "Hero1".."Hero4" with "Entry" (where the
/// party stands in the room), "Enter" (where it comes in from), "Exit" (where it leaves from),
/// "Resurrection"; a formation kept for one neighbouring room also carries that room's id. Enemy
/// points are tagged "PreSpawn", "Wave", "Instant" or "Boss" (plus the tag a spawn config names),
/// loot "Loot", corridor treasures "Treasure"; areas "Border", "Rally", "RallyInArea" and "AOE".
/// The view controllers are the scene objects whose name (or a parent's) holds the room's or
/// corridor's id in brackets, as the editors export ids.
/// </summary>
public class DungeonFlowResolver : GameProcess
{
    private const string DUMMY_CAMERA = "Camera";
    private const int FORMATION_RUN_STEPS = 10;
    private static readonly string[] HERO_SLOTS = { "Hero1", "Hero2", "Hero3", "Hero4" };

    private DungeonContext _ctx;
    private List<string> _roomSequence = new List<string>();

    /// <summary>
    /// -1 until the party enters the first room.
    /// </summary>
    private int _currentRoomIndex = -1;

    public DungeonFlowResolver(DungeonContext ctx)
    {
        _ctx = ctx;
    }

    /// <summary>
    /// Ids of the rooms in the order the party goes through them.
    /// </summary>
    public List<string> roomSequence
    {
        get { return _roomSequence; }
    }

    public int currentRoomIndex
    {
        get { return _currentRoomIndex; }
    }

    /// <summary>
    /// Before the party has entered, the room it is entering.
    /// </summary>
    public string currentRoomId
    {
        get { return _roomSequence[Mathf.Max(_currentRoomIndex, 0)]; }
    }

    /// <summary>
    /// The room after the current one; the last room has none after it and gives itself.
    /// </summary>
    public string nextRoomId
    {
        get { return _roomSequence[Mathf.Min(_currentRoomIndex + 1, _roomSequence.Count - 1)]; }
    }

    /// <summary>
    /// Orders the rooms the stages lead through (the intro's entry room, then each transition's target room).
    /// </summary>
    public void BuildDungeonFlow(List<DungeonStage> stages)
    {
        _roomSequence = new List<string>();
        _currentRoomIndex = -1;

        foreach (var stage in stages)
        {
            string roomId = null;
            if (stage is IntroStage)
                roomId = (stage as IntroStage).GetCfg().entryRoomId;
            else if (stage is TransitionStage)
                roomId = (stage as TransitionStage).GetCfg().targetRoomId;

            if (!string.IsNullOrEmpty(roomId) && (_roomSequence.Count == 0 || _roomSequence[_roomSequence.Count - 1] != roomId))
                _roomSequence.Add(roomId);
        }
    }

    /// <summary>
    /// Enters the first room, or moves from the current room into the next one; the last room stays.
    /// </summary>
    public void MoveTowardNextRoom()
    {
        if (_currentRoomIndex < _roomSequence.Count - 1)
            ++_currentRoomIndex;
    }

    public DungeonRoom GetCurrentRoom()
    {
        return GetRoom(currentRoomId);
    }

    public DungeonRoom GetRoomNextToCurrent()
    {
        return GetRoom(nextRoomId);
    }

    /// <summary>
    /// The corridor between the two rooms, or null when they join directly.
    /// </summary>
    public DungeonCorridor GetCorridorForRoomsSpecified(DungeonRoom from, DungeonRoom to)
    {
        if (from == null || to == null)
            return null;

        return _ctx.entities.FindEntityByTags<DungeonCorridor>(from.id, to.id);
    }

    public RoomViewController GetRoomController(DungeonRoom room)
    {
        return FindViewController<RoomViewController>(room.id);
    }

    public IntroViewController GetIntroViewController(DungeonRoom room)
    {
        return FindViewController<IntroViewController>(room.id);
    }

    public TransitionViewController GetTransitionController(DungeonCorridor corridor)
    {
        return FindViewController<TransitionViewController>(corridor.id);
    }

    /// <summary>
    /// The room's camera move: entering plays the first half of the room clip, leaving the second.
    /// </summary>
    public GameAction GetRoomCameraAnimationAction(DungeonRoom room, DungeonAction_AnimateRoomCamera.Direction direction)
    {
        return new DungeonAction_AnimateRoomCamera(DUMMY_CAMERA, _ctx, room, direction, 1f);
    }

    public Spawn[] GetCurrentEntryFormationDefault()
    {
        return GetFormation(currentRoomId, "Entry", null);
    }

    public Spawn[] GetCurrentEntryFormationFromSpecifiedRoom(string prevRoomId)
    {
        return GetFormation(currentRoomId, "Entry", prevRoomId);
    }

    public Spawn[] GetCurrentEnterFormationDefault()
    {
        return GetFormation(currentRoomId, "Enter", null);
    }

    public Spawn[] GetCurrentEnterFormationByTag(string tag)
    {
        return GetSpawns(currentRoomId, "Enter", tag);
    }

    public Spawn[] GetCurrentEnterFormationForSpecifiedRoom(string prevRoomId)
    {
        return GetFormation(currentRoomId, "Enter", prevRoomId);
    }

    public Spawn[] GetEntryFormationForRoomNextToCurrent()
    {
        return GetFormation(nextRoomId, "Entry", currentRoomId);
    }

    public Spawn[] GetExitFormationToNextRoom()
    {
        return GetExitFormationToSpecifiedRoom(nextRoomId);
    }

    public Spawn[] GetExitFormationToSpecifiedRoom(string roomId)
    {
        return GetFormation(currentRoomId, "Exit", roomId);
    }

    public Spawn[][] GetHeroesDirectPathToNextRoom()
    {
        return GetHeroesDirectPathToSpecifiedRoom(nextRoomId);
    }

    /// <summary>
    /// From the exit formation the party walks straight into the room's entry formation: one path
    /// per hero slot, holding that slot's entry point (empty when the room has none).
    /// </summary>
    public Spawn[][] GetHeroesDirectPathToSpecifiedRoom(string roomId)
    {
        var entry = GetFormation(roomId, "Entry", currentRoomId);
        return PathsPerSlot(entry);
    }

    /// <summary>
    /// Where revived heroes appear; a room without its own resurrection points uses its entry formation.
    /// </summary>
    public Spawn[] GetResurrectionFormationForCurrentRoom()
    {
        var spawns = GetSpawns(currentRoomId, "Resurrection");
        return spawns.Length > 0 ? spawns : GetCurrentEntryFormationDefault();
    }

    public Spawn GetEnemyBossSpawnForSpecifiedRoom(DungeonRoom room)
    {
        return GetSpawns(room.id, "Boss").FirstOrDefault();
    }

    public Spawn[] GetEnemyPreSpawnsForSpecifiedRoom(DungeonRoom room, string tag)
    {
        return GetSpawns(room.id, "PreSpawn", tag);
    }

    public Spawn[] GetEnemyWaveSpawnsForSpecifiedRoom(DungeonRoom room)
    {
        return GetEnemyWaveSpawnsForSpecifiedRoom(room, string.Empty);
    }

    public Spawn[] GetEnemyWaveSpawnsForSpecifiedRoom(DungeonRoom room, string tag)
    {
        return GetSpawns(room.id, "Wave", tag);
    }

    public Spawn[] GetEnemyInstantSpawnsForSpecifiedRoom(DungeonRoom room, string tag)
    {
        return GetSpawns(room.id, "Instant", tag);
    }

    /// <summary>
    /// The tag a spawn config names when the room has points of that kind with it, else empty (all points of the kind).
    /// </summary>
    public string RevalidateActualPreSpawnTag(DungeonRoom room, string tag)
    {
        return RevalidateTag(room, "PreSpawn", tag);
    }

    public string RevalidateActualWaveSpawnTag(DungeonRoom room, string tag)
    {
        return RevalidateTag(room, "Wave", tag);
    }

    public string RevalidateActualInstantSpawnTag(DungeonRoom room, string tag)
    {
        return RevalidateTag(room, "Instant", tag);
    }

    /// <summary>
    /// The rally point tagged with the spawn's id, else the one of its room nearest to it; null when the room has none.
    /// </summary>
    public Area GetRallyPointForSpecifiedWaveSpawn(Spawn spawn)
    {
        var rallies = GetAreas(spawn.outterEntityId, "Rally");
        var own = rallies.FirstOrDefault(a => a.HasTags(new[] { spawn.id }));
        if (own != null)
            return own;

        Vector3 from = spawn.GetCfg().location.position;
        return rallies.OrderBy(a => (a.GetCfg().location.position - from).sqrMagnitude).FirstOrDefault();
    }

    public Area[] GetRallyPointsInAreaForSpecifiedRoom(DungeonRoom room)
    {
        return GetAreas(room.id, "RallyInArea");
    }

    public Area[] GetAOESpawnsForCurrentRoom()
    {
        return GetAreas(currentRoomId, "AOE");
    }

    public Area GetBorderObstaclesForSpecifiedRoom(DungeonRoom room)
    {
        return GetAreas(room.id, "Border").FirstOrDefault();
    }

    public Spawn GetLootForSpecifiedRoom(DungeonRoom room)
    {
        return GetSpawns(room.id, "Loot").FirstOrDefault();
    }

    public Spawn[] GetTreasureSpawnsForSpecifiedCorridor(DungeonCorridor corridor)
    {
        return GetSpawns(corridor.id, "Treasure");
    }

    /// <summary>
    /// The room's view: the camera dummy halfway through the room clip, where entering ends and leaving starts.
    /// </summary>
    public void SampleViewCameraForSpecifiedRoom(DungeonRoom room, out Vector3 position, out Quaternion rotation)
    {
        SampleCamera(GetRoomController(room), 0.5f, out position, out rotation);
    }

    public void SampleViewCameraForSpecifiedRoom(string roomId, out Vector3 position, out Quaternion rotation)
    {
        SampleViewCameraForSpecifiedRoom(GetRoom(roomId), out position, out rotation);
    }

    public void SampleCameraForIntroAnimation(DungeonRoom room, out Vector3 position, out Quaternion rotation)
    {
        SampleCamera(GetIntroViewController(room), 0f, out position, out rotation);
    }

    public void SampleCameraForTransition(DungeonCorridor corridor, out Vector3 position, out Quaternion rotation, float time)
    {
        SampleCamera(GetTransitionController(corridor), time, out position, out rotation);
    }

    public Spawn[][] SampleIntroFormationRun(DungeonRoom room)
    {
        return SampleFormationRun(GetIntroViewController(room));
    }

    public Spawn[] SampleTransitionFormation(DungeonCorridor corridor, float time)
    {
        return SampleFormation(GetTransitionController(corridor), time);
    }

    public Spawn[][] SampleTransitionFormationRun(DungeonCorridor corridor)
    {
        return SampleFormationRun(GetTransitionController(corridor));
    }

    private DungeonRoom GetRoom(string roomId)
    {
        return _ctx.entities.Get<DungeonRoom>(roomId);
    }

    /// <summary>
    /// The spawns lying in the entity (room or corridor) with all the given tags; empty tags are skipped.
    /// </summary>
    private Spawn[] GetSpawns(string outterId, params string[] tags)
    {
        var wanted = tags.Where(t => !string.IsNullOrEmpty(t)).ToArray();
        return _ctx.entities.GetAllOfType<Spawn>().Where(s => s.outterEntityId == outterId && s.HasTags(wanted)).ToArray();
    }

    private Area[] GetAreas(string outterId, string tag)
    {
        return _ctx.entities.GetAllOfType<Area>().Where(a => a.outterEntityId == outterId && a.HasTags(new[] { tag })).ToArray();
    }

    /// <summary>
    /// A formation of the room kept for the other room, else the room's default one (kept for no room).
    /// </summary>
    private Spawn[] GetFormation(string roomId, string kind, string otherRoomId)
    {
        if (!string.IsNullOrEmpty(otherRoomId))
        {
            var kept = GetSpawns(roomId, kind, otherRoomId);
            if (kept.Length > 0)
                return kept;
        }

        var roomIds = _ctx.entities.GetAllOfType<DungeonRoom>().Select(r => r.id).ToArray();
        return GetSpawns(roomId, kind).Where(s => s.tags == null || !s.tags.Any(t => roomIds.Contains(t))).ToArray();
    }

    private string RevalidateTag(DungeonRoom room, string kind, string tag)
    {
        if (string.IsNullOrEmpty(tag))
            return string.Empty;

        return GetSpawns(room.id, kind, tag).Length > 0 ? tag : string.Empty;
    }

    /// <summary>
    /// The view controller of the scene object exported with the id, or null when the scene has none.
    /// </summary>
    private T FindViewController<T>(string id) where T : AnimatedDummies
    {
        foreach (T controller in Object.FindObjectsOfType(typeof(T)))
        {
            for (Transform t = controller.transform; t != null; t = t.parent)
            {
                string name = t.gameObject.name;
                string exported = name.Contains("[") ? LangUtils.ExtractSubtringInBrackets(name, "[", "]") : name;
                if (exported == id)
                    return controller;
            }
        }

        return null;
    }

    /// <summary>
    /// The camera dummy of the clip at the normalized time; without a view controller in the scene
    /// the camera keeps the pose it has.
    /// </summary>
    private void SampleCamera(AnimatedDummies view, float time, out Vector3 position, out Quaternion rotation)
    {
        if (view != null && view.Sample(DUMMY_CAMERA, time, out position, out rotation))
        {
            // The dummy axis is turned -90 degrees about Y to match the camera's forward.
            rotation = rotation * Quaternion.Euler(new Vector3(0f, -90f, 0f));
            return;
        }

        Debug.LogWarning("Dungeon: no camera dummy to sample, the camera keeps its pose");
        Transform cam = _ctx.processes.Get<DungeonCameraController>().mainCamera.transform;
        position = cam.position;
        rotation = cam.rotation;
    }

    /// <summary>
    /// The hero dummies of the clip at the normalized time, as formation spawns; empty without a view controller.
    /// </summary>
    private Spawn[] SampleFormation(AnimatedDummies view, float time)
    {
        var formation = new List<Spawn>();
        if (view == null)
            return formation.ToArray();

        foreach (string slot in HERO_SLOTS)
        {
            Vector3 position;
            Quaternion rotation;
            if (!view.Sample(slot, time, out position, out rotation))
                continue;

            var spawn = new Spawn();
            spawn.Configure(new Spawn.Configuration
            {
                id = view.name + "_" + slot + "_" + time,
                tags = new[] { slot },
                location = new Location { position = position, rotation = rotation.eulerAngles.y }
            });
            formation.Add(spawn);
        }

        return formation.ToArray();
    }

    /// <summary>
    /// One path per hero slot: the slot's dummy sampled at the steps of the clip.
    /// </summary>
    private Spawn[][] SampleFormationRun(AnimatedDummies view)
    {
        var steps = new Spawn[FORMATION_RUN_STEPS][];
        for (int i = 0; i < FORMATION_RUN_STEPS; i++)
            steps[i] = SampleFormation(view, (i + 1) / (float)FORMATION_RUN_STEPS);
        return PathsPerSlot(steps.SelectMany(step => step));
    }

    /// <summary>
    /// One path per hero slot: the spawns tagged with the slot, in their order.
    /// </summary>
    private static Spawn[][] PathsPerSlot(IEnumerable<Spawn> spawns)
    {
        return HERO_SLOTS.Select(slot => spawns.Where(s => s.HasTags(new[] { slot })).ToArray()).ToArray();
    }
}
