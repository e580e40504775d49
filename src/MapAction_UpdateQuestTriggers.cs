using UnityEngine;

/// <summary>
/// Turns the map's quest triggers on or off as the missions stand.
/// A quest trigger's area is on only while the trigger should fire (MapQuestTrigger.ShouldBeTriggered:
/// not fired yet, and its mission completed or unlocked), so the hero walking in starts its story.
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
        base.Start();

        foreach (var questTrigger in _ctx.entities.GetAllOfType<MapQuestTrigger>())
        {
            if (null != questTrigger.childTrigger)
            {
                questTrigger.childTrigger.enabled = questTrigger.ShouldBeTriggered(_ctx);
            }
        }

        Finish();
    }
}
