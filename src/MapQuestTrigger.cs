using System;
using System.Xml.Serialization;

/// <summary>
/// A one-time quest trigger. It fires when its completed mission is done or its unlocked mission
/// becomes available.
/// </summary>
[System.Serializable]
public class MapQuestTrigger : MapEntity
{
    [Serializable]
    [XmlType("MapQuestTrigger.Configuration")]
    public new class Configuration : EntityConfiguration
    { }

    /// <summary>
    /// The three ids are not written by XmlSerializer, so they must be filled in at runtime; only
    /// wasTriggered is saved.
    /// </summary>
    [XmlIgnore]
    public string dialogId;

    [XmlIgnore]
    public string completedMissionId;

    [XmlIgnore]
    public string unlockedMissionId;

    public bool wasTriggered = false;

    /// <summary>
    /// Besides the links, fills the three ids from what the trigger's configuration holds, its id
    /// and tags: the story is the trigger's own (its lines are the strings "&lt;id&gt;_1",
    /// "&lt;id&gt;_2", ...), and it fires once the mission a tag names is available.
    /// </summary>
    public override void UpdateLinks(MapContext ctx)
    {
        base.UpdateLinks(ctx);

        dialogId = cfg.id;
        unlockedMissionId = Array.Find(cfg.tags ?? new string[0], tag => null != Reference.Find<MissionRef>(tag));
    }

    public bool ShouldBeTriggered(MapContext ctx)
    {
        if (wasTriggered)
        {
            return false;
        }

        // An empty id skips that condition, and when both ids are empty the trigger never fires.
        Mission completedMission = string.IsNullOrEmpty(completedMissionId) ? null : ctx.missionManager.GetMissionById(completedMissionId);
        Mission unlockedMission = string.IsNullOrEmpty(unlockedMissionId) ? null : ctx.missionManager.GetMissionById(unlockedMissionId);

        if (completedMission != null && completedMission.isCompleted)
        {
            return true;
        }

        if (unlockedMission != null && unlockedMission.IsAvailable())
        {
            return true;
        }
        
        return false;
    }

    public override void ApplyState(Entity other)
    {
        var otherTrigger = other as MapQuestTrigger;

        if (otherTrigger != null)
        {
            wasTriggered = otherTrigger.wasTriggered;
        }
    }

    public void Trigger()
    {
        wasTriggered = true;
        // The child trigger is always disabled here, because wasTriggered was set just before.
        childTrigger.enabled = !wasTriggered;
    }
}
