using UnityEngine;

/// <summary>
/// Scrolls the map camera from one token to another and back, each way in the given seconds.
/// </summary>
public class MapAction_ScrollCameraToTokenAndBack : GameAction
{
    private MapContext _ctx;
    private Token _fromToken;
    private Token _toToken;
    private float _time;

    public MapAction_ScrollCameraToTokenAndBack(MapContext ctx, Token fromToken, Token toToken, float time)
    {
        _ctx = ctx;
        _fromToken = fromToken;
        _toToken = toToken;
        _time = time;
    }

    public override void Start()
    {
        throw new System.NotImplementedException();
    }
}
