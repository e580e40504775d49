using UnityEngine;

/// <summary>
/// The hero's order after a tap on a mine: walk there and grab or defend it.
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
        throw new System.NotImplementedException();
    }
}
