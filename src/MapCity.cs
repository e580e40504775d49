/*
 * A map city that draws attention from its mission. It attracts only while the mission manager
 * returns an unfinished mission for this city. While active, its visual state is Attractive for an
 * open mission, SemiAttractive for a completed one and Common with no mission. ApplyState carries
 * over only the visited flag.
 */
using System;
using System.Xml.Serialization;
using Zenmetor.Localization;

public class MapCity : MapEntity
{
    [Serializable]
    [XmlType("MapCity.Configuration")]
    public new class Configuration : EntityConfiguration
    {
        public LocalizedString cityCaption;
    }

    public bool visited;

    public MapCity.Configuration GetCfg()
    {
        return cfg as MapCity.Configuration;
    }

    public override void ApplyState(Entity other)
    {
        MapCity otherTyped = other as MapCity;
        if (otherTyped != null)
        {
            visited = otherTyped.visited;
        }
    }

    /// <summary>
    /// Returns whether the city has a mission and writes that mission's completion into completed.
    /// With no mission, completed keeps the caller's value, which both callers set to false.
    /// </summary>
    private bool HasMission(MapContext ctx, ref bool completed)
    {
        Mission mission = ctx.app.coreCtx.missionManager.GetCityMission(this);
        if (null != mission)
        {
            completed = mission.isCompleted;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Example: a mission exists and is completed, so HasMission gives true and complete gives
    /// true, and the result is false.
    /// </summary>
    public override bool ShouldAttract(MapContext ctx)
    {
        bool complete = false;
        return HasMission(ctx, ref complete) && !complete;
    }

    public override MapEntityVisualState GetVisualState(MapContext ctx)
    {
        if (IsActive(ctx))
        {
            bool complete = false;
            bool hasMission = HasMission(ctx, ref complete);
            if (hasMission && !complete)
            {
                return MapEntityVisualState.Attractive;
            }
            else if (complete)
            {
                return MapEntityVisualState.SemiAttractive;
            }

            return MapEntityVisualState.Common;
        }

        return MapEntityVisualState.UnActive;
    }
}
