using UnityEngine;

/// <summary>
/// The hero's order after a tap on a treasure: walk there and open it.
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
        throw new System.NotImplementedException();
    }
}
