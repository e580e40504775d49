using UnityEngine;

/// <summary>
/// Walks the map hero to a point of the terrain.
/// </summary>
public class MapAction_MoveHeroToPoint : GameAction
{
    private MapContext _ctx;
    private Vector3 _point;

    public MapAction_MoveHeroToPoint(MapContext ctx, Vector3 point)
    {
        _ctx = ctx;
        _point = point;
    }

    public override void Start()
    {
        throw new System.NotImplementedException();
    }
}
