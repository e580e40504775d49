/*
 * Exports a dungeon corridor configuration with a corridor_ prefixed id, tags and outer entity id.
 */
using UnityEngine;

public class DungeonCorridorEditor : ConfigurationEditor
{
    public DungeonCorridor.Configuration entityCfg;

    public override EntityConfiguration GetConfigurationForSerialize()
    {
        SetupEntityId( entityCfg, "corridor_" );
        SetupTagsAndOutterEntityId( entityCfg );
        return entityCfg;
    }
}
