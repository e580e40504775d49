/*
 * Exports a map configuration with a map_ prefixed id, tags and outer entity id.
 */
using UnityEngine;
using EH;

[AddComponentMenu( "EpicHeroes/Entities/Map" )]
public class MapEditor : ConfigurationEditor
{
    public Map.Configuration entityCfg;
    public override EntityConfiguration GetConfigurationForSerialize()
    {
        SetupEntityId( entityCfg, "map_" );
        SetupTagsAndOutterEntityId( entityCfg );
        return entityCfg;
    }
}
