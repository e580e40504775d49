/*
 * Exports a dungeon encounter configuration with an encounter_ prefixed id, tags and outer entity
 * id.
 */
using UnityEngine;

public class DungeonEncounterEditor : ConfigurationEditor
{
    public DungeonEncounter.Configuration entityCfg;
    public override EntityConfiguration GetConfigurationForSerialize()
    {
        SetupEntityId( entityCfg, "encounter_" );
        SetupTagsAndOutterEntityId( entityCfg );
        return entityCfg;
    }
}
