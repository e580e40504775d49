using UnityEngine;

/// <summary>
/// Walks the map hero up to a token.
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
        throw new System.NotImplementedException();
    }
}
