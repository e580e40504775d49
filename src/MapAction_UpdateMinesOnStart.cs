using UnityEngine;

/// <summary>
/// Brings the mines up to date when the map opens (timers run out while away).
/// </summary>
public class MapAction_UpdateMinesOnStart : GameAction
{
    private MapContext _ctx;

    public MapAction_UpdateMinesOnStart(MapContext ctx)
    {
        _ctx = ctx;
    }

    public override void Start()
    {
        throw new System.NotImplementedException();
    }
}
