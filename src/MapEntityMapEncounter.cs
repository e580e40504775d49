/*
 * BattleInfo resolves a battle reference, either from a battle id or from an encounter's
 * configured battle id, and keeps the encounter id only in the second case. MapEncounter is a map
 * entity bound to a battle through its configuration. Its activity, attraction, timer and icon all
 * come from the mission manager's mission for it. It also keeps a defeat time and a mission lock,
 * which ApplyState copies.
 */
using System;
using System.Xml.Serialization;

public struct BattleInfo
{
    public string MapEncounterId;
    public BattleRef battleRef;

    /// <summary>
    /// MapEncounterId stays empty here. MapContext.DungeonFinished uses that empty id to tell
    /// non-encounter battles apart.
    /// </summary>
    public BattleInfo(string battleId)
    {
        battleRef = Reference.Get<BattleRef>(battleId);
        MapEncounterId = string.Empty;
    }

    public BattleInfo(MapEncounter mapEncounter)
    {
        MapEncounter.Configuration encounterCfg = mapEncounter.GetCfg();
        battleRef = Reference.Get<BattleRef>(encounterCfg.battleId);
        MapEncounterId = mapEncounter.id;
    }

    public string encounterId
    {
        get { return battleRef.encounterId; }
        private set { }
    }

    public string sceneId
    {
        get { return battleRef.sceneId; }
        private set { }
    }

    public string battleId
    {
        get { return battleRef.id; }
        private set { }
    }

    /// <summary>
    /// Returns an empty string when no mission uses this battle; otherwise it returns the preview
    /// hero id the mission writes out.
    /// </summary>
    public string GetPreviewHeroId(CoreContext core)
    {
        string heroId = string.Empty;
        string previewHeroId = string.Empty;

        Mission mission = core.missionManager.FindMissionByBattleId(battleRef.id);
        if (null != mission)
        {
            mission.GetHeroInMission(core, out heroId, out previewHeroId);
        }

        return previewHeroId;
    }
}

public class MapEncounter : MapEntity
{
    [Serializable]
    [XmlType("MapEncounter.Configuration")]
    public new class Configuration : EntityConfiguration
    {
        public string battleId = string.Empty;
        public int respawnMinutes = 1;
    }

    /// <summary>
    /// Starts at the minimum time. MapContext.DungeonFinished sets the current time here and clears
    /// the lock below when a mission-free encounter battle is won.
    /// </summary>
    public DateTime lastDefeatTime = DateTime.MinValue;
    public bool isLockedByMission = true;
    
    public virtual Configuration GetCfg()
    {
        return cfg as Configuration;
    }
    
    public override void ApplyState(Entity other)
    {
        MapEncounter encounterOther = other as MapEncounter;
        if (encounterOther != null)
        {
            lastDefeatTime = encounterOther.lastDefeatTime;
            isLockedByMission = encounterOther.isLockedByMission;
        }
    }

    public override bool ShouldAttract(MapContext ctx)
    {
        Mission mission = ctx.app.coreCtx.missionManager.GetMissionForMapEntity(this);
        return null != mission && !mission.isCompleted;
    }

    /// <summary>
    /// Active only when the encounter has an active mission and the mission manager allows playing
    /// it.
    /// </summary>
    public override bool IsActive(MapContext ctx)
    {
        Mission mission = ctx.app.coreCtx.missionManager.GetActiveMissionForMapEntity(this);
        if (null == mission)
        {
            return false;
        }

        if (!ctx.app.coreCtx.missionManager.CanPlayMission(mission))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns the active mission's timer id; without one it returns the base empty string.
    /// </summary>
    public override string GetMapTimerId(MapContext ctx)
    {
        Mission mission = ctx.app.coreCtx.missionManager.GetActiveMissionForMapEntity(this);
        if (null != mission)
        {
            return mission.timerId;
        }

        return base.GetMapTimerId(ctx);
    }

    /// <summary>
    /// Returns the portrait of the mission's required hero. It returns null when there is no
    /// mission, which is also logged as an error, when no hero is required, or when the hero or its
    /// portrait is missing.
    /// </summary>
    public override string GetIconParameter(MapContext ctx)
    {
        Mission mission = ctx.missionManager.GetMissionForMapEntity(this);
        if (null == mission)
        {
            UnityEngine.Debug.LogError("No mission specified for encounter " + id);
            return null;
        }

        string heroId = mission.requiredHeroId_;
        if (string.IsNullOrEmpty(heroId))
        {
            return null;
        }

        ClassHeroRef hero = Reference.Get<ClassHeroRef>(heroId);
        if ((null == hero) || string.IsNullOrEmpty(hero.texturePortrait))
        {
            return null;
        }
        
        return hero.texturePortrait;
    }

    /// <summary>
    /// The active branch matches the base method, except that it compares the easiest mission with
    /// GetMissionForMapEntity instead of the active mission. An inactive encounter is
    /// SemiAttractive in every case but one: if it still attracts and the source entity's mission
    /// is completed, it is UnActive.
    /// </summary>
    public override MapEntityVisualState GetVisualState(MapContext ctx)
    {
        Mission missionFromThisEntity = ctx.missionManager.GetMissionForMapEntity(this);
        if (IsActive(ctx))
        {
            Mission easiestMission = ctx.missionManager.GetEasiestMission();
            if (easiestMission == missionFromThisEntity)
            {
                return MapEntityVisualState.DoubleAttractive;
            }

            if (ShouldAttract(ctx))
            {
                return MapEntityVisualState.Attractive;
            }

            return MapEntityVisualState.Common;
        }

        if (ShouldAttract(ctx))
        {
            if (null != missionFromThisEntity)
            {
                // Check, if source entity is visible
                var sourceEntity = ctx.entities.GetLooseType<MapEntity>(missionFromThisEntity.sourceEntityId);
                if (null != sourceEntity)
                {
                    var sourceMission = ctx.missionManager.GetMissionForMapEntity(sourceEntity);
                    // Example: a locked encounter with an open mission whose source entity's
                    // mission is completed gives UnActive; if that source mission is still open,
                    // the result is SemiAttractive.
                    if (null != sourceMission && sourceMission.isCompleted)
                    {
                        return MapEntityVisualState.UnActive;
                    }
                }
            }

            return MapEntityVisualState.SemiAttractive;
        }

        return MapEntityVisualState.SemiAttractive;
    }
    
    
}
