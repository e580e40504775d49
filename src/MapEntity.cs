/*
 * Base class for map objects that link to a token and a trigger tagged with their id and decide
 * how they are drawn. UpdateLinks fills the links. GetVisualState combines the overridable
 * IsActive and ShouldAttract checks, which return true by default, with IsEasiestMission.
 */
using System.Xml.Serialization;

public class MapEntity : Entity
{
    private Token _childToken;
    private Trigger _childTrigger;

    [XmlIgnore]
    public Token childToken
    {
        get { return _childToken; }
        set { _childToken = value; }
    }

    [XmlIgnore]
    public Trigger childTrigger
    {
        get { return _childTrigger; }
        set { _childTrigger = value; }
    }

    /// <summary>
    /// Each link is the first entity of that type tagged with this configuration id. If none is
    /// found, the link is null.
    /// </summary>
    public virtual void UpdateLinks(MapContext ctx)
    {
        _childToken = ctx.entities.FindEntityByTags<Token>(cfg.id);
        _childTrigger = ctx.entities.FindEntityByTags<Trigger>(cfg.id);
    }

    public virtual bool IsActive(MapContext ctx)
    {
        return true;
    }

    public virtual bool ShouldAttract(MapContext ctx)
    {
        return true;
    }

    /// <summary>
    /// True when the mission manager's easiest mission is the same object as this entity's active
    /// mission.
    /// </summary>
    public virtual bool IsEasiestMission(MapContext ctx)
    {
        Mission activeMission = ctx.missionManager.GetActiveMissionForMapEntity(this);
        Mission easiestMission = ctx.missionManager.GetEasiestMission();

        return easiestMission == activeMission;
    }

    public virtual string GetIconParameter(MapContext ctx)
    {
        return null;
    }

    /// <summary>
    /// The easiest-mission check comes before attraction. Example: an active entity whose mission
    /// is the easiest gives DoubleAttractive, whatever ShouldAttract returns.
    /// </summary>
    public virtual MapEntityVisualState GetVisualState(MapContext ctx)
    {
        if (IsActive(ctx))
        {
            if (IsEasiestMission(ctx))
            {
                return MapEntityVisualState.DoubleAttractive;
            }

            if (ShouldAttract(ctx))
            {
                return MapEntityVisualState.Attractive;
            }

            return MapEntityVisualState.Common;
        }
        return MapEntityVisualState.UnActive;
    }

    public virtual string GetMapTimerId(MapContext ctx)
    {
        return string.Empty;
    }
}
