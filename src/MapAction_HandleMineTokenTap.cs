using UnityEngine;

/// <summary>
/// The hero's order after a tap on a mine: walk there and grab or defend it.
/// An owned mine with gold waiting (MapMine.CanBeGrabbed) is walked to and its gold grabbed on
/// arrival: the grab timer starts again, with its countdown over the mine. A mine the enemy holds
/// opens its mission, whose battle wins it back; an owned mine still gathering gold has nothing to
/// do. Either way the mine is the last one visited.
/// </summary>
public class MapAction_HandleMineTokenTap : GameAction
{
    private MapContext _ctx;
    private Token _mineToken;

    public MapAction_HandleMineTokenTap(MapContext ctx, Token mineToken)
    {
        _ctx = ctx;
        _mineToken = mineToken;
    }

    public override void Start()
    {
        base.Start();

        MapMine mine = _ctx.entities.GetOutterEntity<MapMine>(_mineToken);
        _ctx.lastMineVisited = mine;

        if (!mine.CanBeGrabbed(_ctx))
        {
            Mission mission = _ctx.missionManager.GetActiveMissionForMapEntity(mine);
            if (null != mission && !mine.isOwnedByPlayer)
            {
                new MapAction_OpenMissionDialog(_ctx, mission).Start();
            }

            Finish();
            return;
        }

        // the distance must be != 0 for scene objects
        float distance = _ctx.viewProcesses.Get<MapOrdersResolver>().GetInteractionDistance(_mineToken);

        ActionSequence seq = new ActionSequence();
        if (distance.CompareTo(0) != 0)
            seq.Add(new MapAction_MoveHeroToToken(_ctx, _mineToken));

        seq.Add(new ActionCall(() => Grab(mine)));
        seq.Add(new ActionCall(() => Finish()));

        AddChild(seq);
        seq.Start();
    }

    private void Grab(MapMine mine)
    {
        // Grab pays only while the mine is still owned; the enemy may have taken it on the way.
        mine.Grab(_ctx);

        _ctx.UpdateMapEntityVisualState(mine);
        if (mine.isOwnedByPlayer)
        {
            _ctx.AddTimerVisual(mine);
        }

        _ctx.app.saveFlags.Set(SaveManager.SaveType.All);
    }
}
