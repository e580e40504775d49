/*
 * Exports a dungeon configuration with a dungeon_ prefixed id, tags and outer entity id.
 */
using UnityEngine;

public class DungeonEditor : ConfigurationEditor
{
    public Dungeon.Configuration entityCfg;

    public override EntityConfiguration GetConfigurationForSerialize()
    {
        SetupEntityId( entityCfg, "dungeon_" );
        SetupTagsAndOutterEntityId( entityCfg );
        return entityCfg;
    }
}
