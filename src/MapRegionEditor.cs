/*
 * Exports a map region configuration with a region_ prefixed id, tags and outer entity id.
 */
using UnityEngine;
using EH;

[AddComponentMenu( "EpicHeroes/Entities/MapRegion" )]
public class MapRegionEditor : ConfigurationEditor
{
    public MapRegion.Configuration entityCfg;
    public override EntityConfiguration GetConfigurationForSerialize()
    {
        SetupEntityId( entityCfg, "region_" );
        SetupTagsAndOutterEntityId( entityCfg );
        return entityCfg;
    }
}
