/*
 * An encounter portal. ShowUp makes its token visible and interactive and enables its trigger;
 * Close hides and disables them again. Both skip a link that is null. GetCfg returns the
 * configuration only when it is a PortalConfiguration, and null otherwise.
 */
using System;
using System.Xml.Serialization;
using Zenmetor.QuestSystem;

public class MapDailyPortal : MapEncounter
{
    [Serializable]
    [XmlType("MapDailyPortal.Configuration")]
    public new class PortalConfiguration : MapEncounter.Configuration
    {
    }

    public override MapEncounter.Configuration GetCfg()
    {
        return cfg as MapDailyPortal.PortalConfiguration;
    }

    public void ShowUp(MapContext ctx)
    {
        if (null != childToken)
        {
            // The chained assignment sets interactive and then visible to the same value.
            childToken.visible = childToken.interactive = true;
        }

        if (null != childTrigger)
        {
            childTrigger.enabled = true;
        }

        Mission mission = ctx.missionManager.GetMissionForMapEntity(this);
    }

    public void Close()
    {
        if (null != childToken)
        {
            childToken.visible = childToken.interactive = false;
        }

        if (null != childTrigger)
        {
            childTrigger.enabled = false;
        }
    }
}
