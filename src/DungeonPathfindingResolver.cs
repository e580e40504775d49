/*
 * Builds and keeps per-room navigation grids for a dungeon and answers position queries on them.
 * CalculateAllLargeFields turns every scene 2D collider into a static obstacle. For each room in
 * the flow sequence it then builds one full-room grid per distinct agent radius (party heroes and
 * that room's monsters), moves the camera to the room's view and cuts a screen-limited narrow grid
 * from each. Grids sit in _fields keyed by room id, then radius, and lookups return the narrow
 * grid unless the large one is asked for or no narrow one exists. Jump, teleport, resurrection and
 * AOE queries add dynamic actor obstacles through PSContext and retry with looser searches when
 * one fails. Start has to run first, because it resolves the actor and flow resolvers that all of
 * this uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//Воссоздание и поддержка актуального состояния карты, проходимых зон и подобных систем навигации в локации подземелья
public class DungeonPathfindingResolver : GameProcess
{
    /// <summary>
    /// Grid cell size passed to CalculateField for every generated large field.
    /// </summary>
    public const float size_small = 0.3f;


    /// <summary>
    /// Gives access to processes, entities and app configuration; set once in the constructor.
    /// </summary>
    private DungeonContext ctx;

    private ActorsResolver _actorsResolver;
    private DungeonFlowResolver _flowResolver;

    public DungeonPathfindingResolver(DungeonContext ctx)
    {
        this.ctx = ctx;
    }

    /// <summary>
    /// Resolves the sibling actor and flow processes before base.Start so later queries can use
    /// them. It also sets the static PathSearcher.MAX_WORK_TIME to 0.02 when the FastPathfinding
    /// quality option is on and 0.028 otherwise, which affects every PathSearcher user.
    /// </summary>
    public override void Start()
    {
        _actorsResolver = ctx.processes.Get<ActorsResolver>();
        _flowResolver = ctx.processes.Get<DungeonFlowResolver>();

        PathSearcher.MAX_WORK_TIME = ctx.app.quality.FastPathfinding ? 0.02f : 0.028f;

        base.Start();
    }

    /// <summary>
    /// Drops navigation data on a win. Every room other than the current one has its radius table
    /// emptied. In the current room, only entries whose radius is not a party or preview hero
    /// radius lose both grids, and they keep their keys, so GetSmallFieldByRadius for such a radius
    /// then returns null rather than throwing. Radii are matched by exact float equality against
    /// the same agentSize values used as keys.
    /// </summary>
    public void ClearAllFieldsForWin()
    {
        List<float> radiuses = GetHeroesRadiuses();

        foreach (var roomKVP in _fields)
        {
            if (_flowResolver.currentRoomId != roomKVP.Key)
            {
                roomKVP.Value.Clear();
                continue;
            }

            foreach (var radiusKVP in roomKVP.Value)
            {
                if (!radiuses.Contains(radiusKVP.Key))
                {
                    radiusKVP.Value.large = null;
                    radiusKVP.Value.narrow = null;
                }
            }
        }
    }

    /// <summary>
    /// tmpPath is static, so clearing it here empties the buffer shared by all instances.
    /// </summary>
    protected override void Release()
    {
        base.Release();

        tmpPath.Clear();
    }


    /// <summary>
    /// Static obstacles gathered from scene colliders; filled at the start of
    /// CalculateAllLargeFields and set to null when it ends.
    /// </summary>
    private List<ObstaclePS> currentStaticObstacles = new List<ObstaclePS>();
    /// <summary>
    /// Room id, then agent radius, to a grid pair. Each radius appears once per room however many
    /// actors share it.
    /// </summary>
    private Dictionary<string, Dictionary<float, Field>> _fields =
            new Dictionary<string, Dictionary<float, Field>>();

    private PSContext _psContext = new PSContext();

    /// <summary>
    /// Appends one circular obstacle per scene Collider2D, from its 2D position and radius, without
    /// clearing the list first.
    /// </summary>
    private void EnableAllDungeonStaticObstacles()
    {
        foreach (var col in GameObject.FindObjectsOfType(typeof(Collider2D)))
        {
            var obs = new ObstaclePS(((Collider2D)col).Get2DPosition(), ((Collider2D)col).GetRadius());

            currentStaticObstacles.Add(obs);
        }
    }

    /// <summary>
    /// The border area's x/z position becomes the grid center and its scale the extent. Agent
    /// radius, cell size and the static obstacles go to CalculateField along with them.
    /// </summary>
    private PSField GenerateField(Area border, float radius, float size)
    {
        var borderCenter = border.GetCfg().location.position;
        var borderPosition = new Vector2(borderCenter.x, borderCenter.z);
        var borderScale = border.GetCfg().location.scale;

        var field = _psContext.CalculateField(borderPosition, borderScale, radius, size, currentStaticObstacles);

        return field;
    }

    public PSField GetSmallFieldByRadius(float radius, bool useLarge)
    {
        return GetSmallFieldByRadius(radius, useLarge, false);
    }

    /// <summary>
    /// Chooses the current or next room, then returns the narrow grid unless useLarge is set or no
    /// narrow grid was built. The room id and the radius must both already be keys, or the
    /// dictionary indexer throws KeyNotFoundException.
    /// </summary>
    public PSField GetSmallFieldByRadius(float radius, bool useLarge, bool useNextRoom)
    {
        string roomId = useNextRoom ? _flowResolver.nextRoomId : _flowResolver.currentRoomId;

        return useLarge || _fields[roomId][radius].narrow == null ? _fields[roomId][radius].large : _fields[roomId][radius].narrow;
    }

    /// <summary>
    /// Linear scan for the room's smallest radius key; expects at least one entry. Example: keys
    /// 0.4, 0.25 and 0.6 select the 0.25 pair.
    /// </summary>
    public PSField GetSmallFieldForMinRadius(bool useLarge, bool useNextRoom)
    {
        string roomId = useNextRoom ? _flowResolver.nextRoomId : _flowResolver.currentRoomId;

        float minRadius = float.PositiveInfinity;
        Field resultField = null;
        foreach (var pair in _fields[roomId])
        {
            if (pair.Key < minRadius)
            {
                minRadius = pair.Key;
                resultField = pair.Value;
            }
        }

        return useLarge || resultField.narrow == null ? resultField.large : resultField.narrow;
    }


    /// <summary>
    /// Precomputes grids for the whole dungeon. Static obstacles are gathered before any room is
    /// generated, and per-room monster lists come from the stages resolver. A room with no monster
    /// entry passes null, so only hero radii are built for it.
    /// </summary>
    public void CalculateAllLargeFields()
    {
        EnableAllDungeonStaticObstacles();

        var dungeonStagesResolver = ctx.processes.Get<DungeonStagesResolver>();

        var heroesRadiuses = GetHeroesRadiuses();
        var rooms = _flowResolver.roomSequence;
        var monstersByRooms = dungeonStagesResolver.GetAllMonstersRefByRooms();
        foreach (var room in rooms)
        {
            CalculateAllLargeFieldsForRoom(room, monstersByRooms.ContainsKey(room) ? monstersByRooms[room] : null,
                                           heroesRadiuses);
        }

        currentStaticObstacles = null;
    }

    /// <summary>
    /// Moves the dungeon camera to the position and rotation the flow resolver samples for this
    /// room's view.
    /// </summary>
    private void SetDungeonCameraForRoom(string room)
    {
        var cameraController = ctx.processes.Get<DungeonCameraController>();

        _flowResolver.SampleViewCameraForSpecifiedRoom(room, out Vector3 pos, out Quaternion rot);
        cameraController.SetCameraLocation(pos, rot);
    }

    /// <summary>
    /// Creates the room's table if needed, then adds a large grid for each hero radius and each
    /// monster agentSize not already present, so a shared radius is built only once. The resulting
    /// grids are then cut down to narrow ones.
    /// </summary>
    private void CalculateAllLargeFieldsForRoom(string room, List<ClassMonsterRef> monsters, List<float> heroesRadiuses)
    {
        var border = _flowResolver.GetBorderObstaclesForSpecifiedRoom(ctx.entities.Get<DungeonRoom>(room));

        if (!_fields.ContainsKey(room)) { _fields.Add(room, new Dictionary<float, Field>()); }
        var fieldsForRoom = _fields[room];

        //if heroes exists
        heroesRadiuses.ForEach((r) =>
        {
            if (!fieldsForRoom.ContainsKey(r))
            {
                var f = new Field();
                f.large = GenerateField(border, r, size_small);
                fieldsForRoom.Add(r, f);
            }
        });

        //if enemies exists
        if (monsters != null)
        {
            monsters.ForEach((m) =>
            {
                if (!fieldsForRoom.ContainsKey(m.agentSize))
                {
                    var f = new Field();
                    f.large = GenerateField(border, m.agentSize, size_small);
                    fieldsForRoom.Add(m.agentSize, f);
                }
            });
        }

        // The camera is placed first because the narrow grids are cut from screen points projected
        // onto the ground.
        SetDungeonCameraForRoom(room);
        CalculateAllNarrowFieldsForRoom(room);
    }

    /// <summary>
    /// Recomputes only the current room's narrow grids from the present view; large grids stay as
    /// they are.
    /// </summary>
    public void CalculateAllFieldsForCurrentRoom_()
    {
        CalculateAllNarrowFieldsForRoom(_flowResolver.currentRoomId);
    }

    /// <summary>
    /// Limits each large grid of the room to the ground area seen on screen. Four screen points are
    /// projected to the ground as a, b, c and d (bottom-left, top-left, top-right, bottom-right).
    /// They are inset by 1/30 of the width on both sides, 1/30 of the height at the bottom and 1/5
    /// at the top. At 1920x1080 that gives a=(64,36), b=(64,864), c=(1856,864) and d=(1856,36). If
    /// the room has no table yet, nothing is built.
    /// </summary>
    public void CalculateAllNarrowFieldsForRoom(string room)
    {
        var a = CombatInputResolver.screen2ground(new Vector2(Screen.width / 30f, Screen.height / 30f));
        var b = CombatInputResolver.screen2ground(new Vector2(Screen.width / 30f, Screen.height - Screen.height / 5f));
        var c = CombatInputResolver.screen2ground(new Vector2(Screen.width - Screen.width / 30f, Screen.height - Screen.height / 5f));
        var d = CombatInputResolver.screen2ground(new Vector2(Screen.width - Screen.width / 30f, Screen.height / 30f));

        var AB = new Segment2(a, b).GetLine();
        var BC = new Segment2(b, c).GetLine();
        var CD = new Segment2(c, d).GetLine();
        var DA = new Segment2(d, a).GetLine();

        // For each edge's line, this takes the foot of the perpendicular from a corner not on that
        // edge. Subtracting the corner gives a vector from the corner toward the edge whose length
        // is the corner's distance to it. Both sets describe the projected quadrilateral to
        // checkBorders.
        Vector2 orthoCtoAB = AB.ProjectPoint(c);
        Vector2 orthoDtoBC = BC.ProjectPoint(d);
        Vector2 orthoAtoCD = CD.ProjectPoint(a);
        Vector2 orthoBtoDA = DA.ProjectPoint(b);

        Vector2 CtoAB = orthoCtoAB - c;
        Vector2 DtoBC = orthoDtoBC - d;
        Vector2 AtoCD = orthoAtoCD - a;
        Vector2 BtoDA = orthoBtoDA - b;

        // The axis-aligned box around the four ground points selects the cell rectangle of each
        // narrow grid.
        float minX = Mathf.Min(Mathf.Min(Mathf.Min(a.x, b.x), c.x), d.x);
        float minY = Mathf.Min(Mathf.Min(Mathf.Min(a.y, b.y), c.y), d.y);
        float maxX = Mathf.Max(Mathf.Max(Mathf.Max(a.x, b.x), c.x), d.x);
        float maxY = Mathf.Max(Mathf.Max(Mathf.Max(a.y, b.y), c.y), d.y);

        if (_fields.ContainsKey(room))
        {
            var roomFields = _fields[room];

            foreach (var pair in roomFields)
            {
                var large = pair.Value.large;
                Vertex.Vector leftDownVert = large.VertexByPosition(minX, minY);
                Vertex.Vector rightTopVert = large.VertexByPosition(maxX, maxY);
                // Box-corner vertex indices are clamped to 0..width-1 and 0..height-1, so a view
                // reaching past the room still yields a valid sub-grid of the large one.
                var narrow = pair.Value.narrow = new PSField(large,
                                                             Math.Max(0, leftDownVert.x),
                                                             Math.Min(large.width - 1, rightTopVert.x),
                                                             Math.Max(0, leftDownVert.y),
                                                             Math.Min(large.height - 1, rightTopVert.y));

                // The box is axis-aligned while the projected view may be any quadrilateral; the
                // edge data computed above goes in alongside the narrow grid.
                _psContext.checkBorders(narrow, orthoCtoAB, orthoDtoBC, orthoAtoCD, orthoBtoDA, CtoAB, DtoBC, AtoCD, BtoDA);

                // Debug circle centered on the narrow grid, with radius equal to half its larger
                // side in world units (cells times cell size).
                var obs = new ObstaclePS(new Vector2(narrow.left + (narrow.right - narrow.left) / 2.0f,
                                                             narrow.bottom + (narrow.top - narrow.bottom) / 2.0f),
                                              Mathf.Max(narrow.width * narrow.size / 2.0f, narrow.height * narrow.size / 2.0f));
                ObstacleGizmo.Create(obs);
            }
        }
    }

    /// <summary>
    /// Always reads the large grid, so cells outside the visible area count too; the spawn's x/z
    /// picks the cell.
    /// </summary>
    public bool SpawnPointIsWall(Spawn spawn, float radius, bool checkNextRoom)
    {
        var f = GetSmallFieldByRadius(radius, true, checkNextRoom);
        return f.IsWall(f.VertexByPosition(spawn.GetCfg().location.position.x, spawn.GetCfg().location.position.z));
    }

    /// <summary>
    /// Collects the agentSize of each party hero that has a reference, plus the preview hero's if
    /// one exists. The same radius can appear more than once.
    /// </summary>
    private List<float> GetHeroesRadiuses()
    {
        var heroesRadiuses = new List<float>();

        var heroes = ctx.app.coreCtx.heroesInParty.Get();
        heroes.ForEach((h) =>
        {
            var heroRef = h.GetReference();
            if (heroRef != null)
            {
                heroesRadiuses.Add(heroRef.agentSize);
            }
        });

        var preview_hero = ctx.processes.Get<ActorsSpawner>().previewHero;
        if (preview_hero != null) { heroesRadiuses.Add(preview_hero.GetReference().agentSize); }

        return heroesRadiuses;
    }

    /// <summary>
    /// Finds a landing spot near the actor's target, which must be set because its state is read
    /// unchecked. With approach obstacles added, free cells are searched in a ring from target
    /// radius + attackDistance/4 to target radius + attackDistance/2; radius 0.5 and distance 2
    /// give 1.0 to 1.5.
    /// </summary>
    public Vector2 FindNearestPositionForJump(Actor actor, out bool result, float attackDistance)
    {
        var actorState = actor.GetState();
        var targetState = actor.GetState().target.GetState();
        var field = GetSmallFieldByRadius(actorState.obstacle.radius, false);

        PSContext.AddDynamic(field,
                             _actorsResolver.GetDynamicObstaclesForApproach(actor, actorState.target, true),
                             actorState.obstacle.radius);

        Vector2 resultPosition = actorState.obstacle.position;

        Vertex.Vector[] freeVertexes = PSContext.FindFreeAreaInCircleForPath(targetState.obstacle.position,
                                                                             targetState.obstacle.radius + 1 * attackDistance / 4,
                                                                             targetState.obstacle.radius + 1 * attackDistance / 2,
                                                                             field,
                                                                             out result);
        // Fallback: dynamic and hard info are removed and the ring widens to target radius through
        // target radius + attackDistance, which is 0.5 to 2.5 in the example.
        if (!result || freeVertexes.Length == 0)
        {
            PSContext.RemoveDynamicAndHardInfo(field);
            freeVertexes = PSContext.FindFreeAreaInCircleForPath(targetState.obstacle.position, targetState.obstacle.radius,
                                                                 targetState.obstacle.radius + attackDistance, field,
                                                                 out result);
        }

        // The free cell with the smallest squared distance to the actor wins; squared distances
        // keep the same order without square roots.
        if (result && 0 < freeVertexes.Length)
        {
            float minDistance = float.PositiveInfinity;
            for (int i = 0; i < freeVertexes.Length; ++i)
            {
                Vertex.Vector vertex = freeVertexes[i];
                Vector2 position = field.PositionByVertex(vertex.x, vertex.y);
                float sqrDistanceBetweenActorAndPos = (actorState.obstacle.position - position).sqrMagnitude;
                if (sqrDistanceBetweenActorAndPos < minDistance)
                {
                    minDistance = sqrDistanceBetweenActorAndPos;

                    resultPosition = position;
                }
            }
        }
        else
        {
            // When no free cell exists the actor keeps its own position, and the call still
            // reports success.
            result = true;
            resultPosition = actorState.obstacle.position;
        }

        return resultPosition;
    }


    /// <summary>
    /// Picks a random free spot in a ring from target radius + 2/3 of attackDistance to target
    /// radius + attackDistance. Without a target it fails and returns Vector2.zero. Each failure
    /// loosens the search: first approach obstacles, then obstacles from the call with false, then
    /// dynamic and hard info removed with the inner edge lowered to the target radius. Radius 0.5
    /// and distance 3 give 2.5 to 3.5, and 0.5 to 3.5 on the last try.
    /// </summary>
    public Vector2 FindNearestPositionForTeleport(Actor actor, out bool result, float attackDistance)
    {
        var actorState = actor.GetState();
        if (actor.GetState().target == null)
        {
            result = false;
            return Vector2.zero;
        }

        var targetState = actor.GetState().target.GetState();
        var field = GetSmallFieldByRadius(actorState.obstacle.radius, false);

        PSContext.AddDynamic(field,
                             _actorsResolver.GetDynamicObstaclesForApproach(actor, actorState.target, true),
                             actorState.obstacle.radius);
        Vector2 resultPosition = PSContext.FindRandomFreePositionInCircle(targetState.obstacle.position,
                                                                          targetState.obstacle.radius + 2 * attackDistance / 3,
                                                                          targetState.obstacle.radius + attackDistance,
                                                                          field,
                                                                          out result);

        if (!result)
        {
            PSContext.AddDynamic(field,
                                 _actorsResolver.GetDynamicObstaclesForApproach(actor, actorState.target, false),
                                 actorState.obstacle.radius);
            resultPosition = PSContext.FindRandomFreePositionInCircle(targetState.obstacle.position,
                                                                      targetState.obstacle.radius + 2 * attackDistance / 3,
                                                                      targetState.obstacle.radius + attackDistance,
                                                                      field,
                                                                      out result);
        }

        if (!result)
        {
            PSContext.RemoveDynamicAndHardInfo(field);
            resultPosition = PSContext.FindRandomFreePositionInCircle(targetState.obstacle.position,
                                                                      targetState.obstacle.radius,
                                                                      targetState.obstacle.radius + attackDistance,
                                                                      field,
                                                                      out result);
        }

        // If all three attempts fail, result is false and the position is whatever the last search
        // returned.
        return resultPosition;
    }


    /// <summary>
    /// Room index the AOE list was last built for; starting at -1 makes the first call build it.
    /// </summary>
    private int _aoeLastRoom = -1;
    /// <summary>
    /// Usable AOE spawn areas of the current room, sorted by the number in their first tag.
    /// </summary>
    private Area[] _aoePositions;
    /// <summary>
    /// Rebuilds only when the room index changes. Areas whose x/z falls on a wall cell of the
    /// smallest-radius grid are dropped. The rest are sorted by tags[0] parsed as an integer, so
    /// every area needs a numeric first tag. The statistics' AOE buffers are cleared each time the
    /// list is rebuilt.
    /// </summary>
    private void SetAOEPositions()
    {
        if (_aoeLastRoom != _flowResolver.currentRoomIndex)
        {
            _aoePositions = _flowResolver.GetAOESpawnsForCurrentRoom();

            var usableAreas = new List<Area>(_aoePositions);

            var field = GetSmallFieldForMinRadius(false, false);
            foreach (var aoeSpawn in _aoePositions)
            {
                if (field.IsWall(field.VertexByPosition(aoeSpawn.GetCfg().location.position.CutYAxis())))
                {
                    usableAreas.Remove(aoeSpawn);
                }
            }

            usableAreas = usableAreas.OrderBy((Area a) => Convert.ToInt32(a.tags[0])).ToList();

            _aoePositions = usableAreas.ToArray();
            _actorsResolver.statistics.ClearAOEBuffers();
            _aoeLastRoom = _flowResolver.currentRoomIndex;
        }
    }

    /// <summary>
    /// Chooses an area through GetUniqueElement with the actor's random AOE buffer; returns null
    /// when the room has no usable area.
    /// </summary>
    private Area FindRandomAOEArea(Actor actor)
    {
        SetAOEPositions();

        if (0 < _aoePositions.Length)
        {
            return RandomUtils.GetUniqueElement(_actorsResolver.statistics.GetAOEBuffer(actor, random: true),
                                                _aoePositions);
        }

        return null;
    }

    /// <summary>
    /// Matches the first tag against the number's text exactly, so a tag "07" misses 7 even though
    /// it sorts as 7. Falls back to any position when nothing matches.
    /// </summary>
    public Vector2 FindPositionByNumberForAOECenter(Actor actor, int centerNumber)
    {
        SetAOEPositions();

        if (0 < _aoePositions.Length)
        {
            var spawn = _aoePositions.FirstOrDefault((a) => (a.tags[0] == centerNumber.ToString()));
            if (spawn != null)
            {
                return spawn.GetCfg().location.position.CutYAxis();
            }
        }

        return FindAnyPositionForAOECenter(actor);
    }

    /// <summary>
    /// Steps through the areas in tag order using the actor's non-random AOE buffer; falls back
    /// when no area comes back.
    /// </summary>
    public Vector2 FindOrderedPositionForAOECenter(Actor actor)
    {
        SetAOEPositions();

        if (0 < _aoePositions.Length)
        {
            var spawn = RandomUtils.GetUniqueOrderedElement(_actorsResolver.statistics.GetAOEBuffer(actor, false), _aoePositions, true);
            if (spawn != null)
            {
                return spawn.GetCfg().location.position.CutYAxis();
            }
        }

        return FindAnyPositionForAOECenter(actor);
    }

    /// <summary>
    /// Tries a random AOE area first. Otherwise it makes up to three random free-position searches
    /// on the smallest-radius grid around the ground point under the screen center, passing
    /// NegativeInfinity and 2f as the last two arguments. If all fail, that center point is
    /// returned.
    /// </summary>
    public Vector2 FindAnyPositionForAOECenter(Actor actor)
    {
        var spawn = FindRandomAOEArea(actor);
        if (spawn != null)
        {
            return spawn.GetCfg().location.position.CutYAxis();
        }

        bool result = false;
        var field = GetSmallFieldForMinRadius(false, false);
        var screenCenter = CombatInputResolver.screen2ground(new Vector2(Screen.width / 2, Screen.height / 2));
        Vector2 resultPosition = screenCenter;
        for (int i = 0; !result && i < 3; ++i)
        {
            resultPosition = PSContext.FindRandomFreePosition(screenCenter, field, out result, float.NegativeInfinity, 2f);
        }
        if (!result)
        {
            resultPosition = screenCenter;
        }

        return resultPosition;
    }


    /// <summary>
    /// Searches for a random free spot around the actor with moving obstacles added, in up to five
    /// tries, passing 4f and PositiveInfinity. A found spot is then checked for a path on the grid
    /// with dynamic info removed. If no path exists, a random free cell in the ring from the combat
    /// config's min and max radius for changing position replaces it. If that ring is empty, result
    /// becomes false but the unreachable spot is still returned.
    /// </summary>
    public Vector2 FindAnyPositionForTeleport(Actor actor, out bool result)
    {
        result = false;
        var actorState = actor.GetState();
        var field = GetSmallFieldByRadius(actorState.obstacle.radius, false);
        PSContext.AddDynamic(field,
                             _actorsResolver.GetDynamicObstaclesForMoving(actor),
                             actorState.obstacle.radius);

        Vector2 resultPosition = actorState.obstacle.position;
        for (int i = 0; !result && i < 5; ++i)
        {
            resultPosition = PSContext.FindRandomFreePosition(actorState.obstacle.position, field, out result, 4f, float.PositiveInfinity);
        }

        if (result)
        {
            PSContext.RemoveDynamicAndHardInfo(field);
            // GetBestPath writes into the shared static tmpPath; only its success flag is used
            // here.
            if (!PSContext.GetBestPath(out tmpPath, field, actorState.obstacle.position, resultPosition))
            {
                Vertex.Vector[] freeVertexes = PSContext.FindFreeAreaInCircleForPath(actorState.obstacle.position,
                                                                                     ctx.app.conf.combat.minRadiusForChangingPosition,
                                                                                     ctx.app.conf.combat.maxRadiusForChangingPosition,
                                                                                     field, out result);
                if (result)
                {
                    resultPosition = field.PositionByVertex(RandomUtils.GetElement(freeVertexes));
                }
            }
        }

        return resultPosition;
    }

    /// <summary>
    /// Takes the first resurrection formation spawn, in array order, whose x/z is not a wall on the
    /// actor's grid with moving obstacles added. If every spawn is a wall it falls back to
    /// FindAnyPositionForTeleport. With no formation spawns it returns Vector2.zero with result
    /// false.
    /// </summary>
    public Vector2 FindAnyPositionForResurrect(Actor actor, out bool result)
    {
        var actorState = actor.GetState();
        var field = GetSmallFieldByRadius(actorState.obstacle.radius, false);
        PSContext.AddDynamic(field,
                             _actorsResolver.GetDynamicObstaclesForMoving(actor, false),
                             actorState.obstacle.radius);

        var resultPosition = Vector2.zero;
        result = false;

        var spawns = _flowResolver.GetResurrectionFormationForCurrentRoom();
        if (0 < spawns.Length)
        {
            Spawn spawn = null;
            Vector3 pos = Vector3.zero;
            for (int i = 0; i < spawns.Length; ++i)
            {
                pos = spawns[i].GetCfg().location.position;
                if (!field.IsWall(field.VertexByPosition(new Vector2(pos.x, pos.z))))
                {
                    spawn = spawns[i];
                    break;
                }
            }



            if (spawn != null)
            {
                resultPosition = new Vector2(pos.x, pos.z);
                result = true;
            }
            else
            {
                resultPosition = FindAnyPositionForTeleport(actor, out result);
            }
        }
        return resultPosition;
    }


    /// <summary>
    /// Path buffer shared by every instance and reused across calls; cleared in Release.
    /// </summary>
    private static LinkedList<Vertex.Vector> tmpPath = new LinkedList<Vertex.Vector>();
    private static Func<Area, int> xf;

    /// <summary>
    /// Grid pair for one room and radius: large covers the room's border area, and narrow is the
    /// on-screen sub-grid cut from it, which may be null.
    /// </summary>
    private class Field
    {
        public PSField large;
        public PSField narrow;
    }
}
