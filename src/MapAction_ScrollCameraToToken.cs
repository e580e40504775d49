using UnityEngine;

/// <summary>
/// Scrolls the map camera to the token in the given seconds.
/// </summary>
public class MapAction_ScrollCameraToToken : GameAction
{
    private MapContext _ctx;
    private Token _token;
    private float _time;

    public MapAction_ScrollCameraToToken(MapContext ctx, Token token, float time)
    {
        _ctx = ctx;
        _token = token;
        _time = time;
    }

    public override void Start()
    {
        throw new System.NotImplementedException();
    }
}
