using UnityEngine;

/// <summary>
/// Turns the map's quest triggers on or off as the missions stand.
/// </summary>
public class MapAction_UpdateQuestTriggers : GameAction
{
    private MapContext _ctx;

    public MapAction_UpdateQuestTriggers(MapContext ctx)
    {
        _ctx = ctx;
    }

    public override void Start()
    {
        throw new System.NotImplementedException();
    }
}
