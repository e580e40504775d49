using UnityEngine;

/// <summary>
/// The hero's order after a tap on a treasure: walk there and open it.
/// On arrival a treasure not picked up yet gives its gold (goldCapacity) to the player, counts as
/// picked up and disappears from the map.
/// </summary>
public class MapAction_HandleTreasureTokenTap : GameAction
{
    private MapContext _ctx;
    private Token _treasureToken;

    public MapAction_HandleTreasureTokenTap(MapContext ctx, Token treasureToken)
    {
        _ctx = ctx;
        _treasureToken = treasureToken;
    }

    public override void Start()
    {
        base.Start();

        // the distance must be != 0 for scene objects
        float distance = _ctx.viewProcesses.Get<MapOrdersResolver>().GetInteractionDistance(_treasureToken);

        ActionSequence seq = new ActionSequence();
        if (distance.CompareTo(0) != 0)
            seq.Add(new MapAction_MoveHeroToToken(_ctx, _treasureToken));

        seq.Add(new ActionCall(() => OpenTreasure(_ctx.entities.GetOutterEntity<MapTreasure>(_treasureToken))));
        seq.Add(new ActionCall(() => Finish()));

        AddChild(seq);
        seq.Start();
    }

    private void OpenTreasure(MapTreasure treasure)
    {
        if (treasure.pickedUpByHero)
            return;

        treasure.pickedUpByHero = true;
        _ctx.app.coreCtx.player.soft += treasure.GetCfg().goldCapacity;

        _ctx.GetInteractiveObject(treasure).DisappearFromMap();

        _ctx.app.saveFlags.Set(SaveManager.SaveType.All);
    }
}
