/*
 * Exports a dungeon room configuration with a room_ prefixed id, tags and outer entity id.
 */
using UnityEngine;

public class DungeonRoomEditor : ConfigurationEditor
{
    public DungeonRoom.Configuration entityCfg;

    public override EntityConfiguration GetConfigurationForSerialize()
    {
        SetupEntityId( entityCfg, "room_" );
        SetupTagsAndOutterEntityId( entityCfg );
        return entityCfg;
    }
}
