/*
 * Builds a combat stage configuration for export. It sets a combat_ prefixed id, tags, outer
 * entity id and the x position as queue order. It then folds in the property editors that lie
 * within its gizmo circle, grouping them by editor type.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CombatStageEditor : ConfigurationEditor
{
    public CombatStage.Configuration entityCfg;

    public override EntityConfiguration GetConfigurationForSerialize()
    {
        SetupEntityId( entityCfg, "combat_" );
        SetupTagsAndOutterEntityId( entityCfg );
        entityCfg.zOrderInQueue = GetZOrder();
        FoldProperties();
        return entityCfg;
    }

    void FoldProperties()
    {
        var customWaves = new List<CombatStage.Spawn>();
        var prespawns = new List<CombatStage.Spawn>();
        var waves = new List<CombatStage.Spawn>();
        CombatStage.Boss boss = null;
        CombatStage.Loot loot = null;
        CombatStage.DungeonTutorial tutorial = null;

        // The list is sorted by ascending x, so each array keeps left-to-right order, and for
        // boss, loot and tutorial the right-most editor wins because each match overwrites the
        // last.
        var properties = GetPropertiesInsideGizmoSortedByZOrder();
        foreach ( var prop in properties )
        {
            // The checks are independent ifs, but every editor class derives directly from
            // ConfigurationPropertyEditor, so each property matches at most one branch.
            if ( prop is CombatStage_WaveEditor )
                waves.Add( ( prop as CombatStage_WaveEditor ).cfg );

            if ( prop is CombatStage_PreSpawnEditor )
                prespawns.Add( ( prop as CombatStage_PreSpawnEditor ).cfg );

            if ( prop is CombatStage_CustomWaveEditor )
                customWaves.Add( ( prop as CombatStage_CustomWaveEditor ).cfg );

            if ( prop is CombatStage_BossEditor )
                boss = ( prop as CombatStage_BossEditor ).cfg;

            if ( prop is CombatStage_LootEditor )
                loot = ( prop as CombatStage_LootEditor ).cfg;

            if ( prop is CombatStage_TutorialEditor )
                tutorial = ( prop as CombatStage_TutorialEditor ).cfg;

        }

        // A kind with no editor in range is stored as an empty array, while boss, loot and
        // tutorial stay null.
        entityCfg.preSpawns = prespawns.ToArray();
        entityCfg.waves = waves.ToArray();
        entityCfg.customWaves = customWaves.ToArray();
        entityCfg.boss = boss;
        entityCfg.loot = loot;
        entityCfg.tutorial = tutorial;
    }
}
