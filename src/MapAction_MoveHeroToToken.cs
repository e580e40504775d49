using UnityEngine;

/// <summary>
/// Walks the map hero up to a token.
/// The hero goes straight towards the token and stops at the token's interaction distance from
/// it (MapOrdersResolver.GetInteractionDistance), on the side it comes from; the walk itself is
/// MapAction_MoveHeroToPoint. A hero already that near ends at once.
/// </summary>
public class MapAction_MoveHeroToToken : GameAction
{
    private MapContext _ctx;
    private Token _token;

    public MapAction_MoveHeroToToken(MapContext ctx, Token token)
    {
        _ctx = ctx;
        _token = token;
    }

    public override void Start()
    {
        base.Start();

        float distance = _ctx.viewProcesses.Get<MapOrdersResolver>().GetInteractionDistance(_token);

        Vector3 tokenPosition = _token.position;
        Vector3 heroPosition = _ctx.heroToken.position;
        // Measured on the ground, as the triggers are.
        Vector3 fromToken = new Vector3(heroPosition.x - tokenPosition.x, 0f, heroPosition.z - tokenPosition.z);

        if (fromToken.magnitude <= distance)
        {
            Finish();
            return;
        }

        var move = new MapAction_MoveHeroToPoint(_ctx, tokenPosition + fromToken.normalized * distance);
        move.OnFinish += Finish;
        AddChild(move);
        move.Start();
    }
}
