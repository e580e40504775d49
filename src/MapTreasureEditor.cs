/*
 * Exports a map treasure configuration with a treasure_ prefixed id, tags and outer entity id.
 */
using UnityEngine;
using EH;

[AddComponentMenu( "EpicHeroes/Entities/MapTreasure" )]
public class MapTreasureEditor : ConfigurationEditor
{
    public MapTreasure.Configuration entityCfg;
    public override EntityConfiguration GetConfigurationForSerialize()
    {
        SetupEntityId( entityCfg, "treasure_" );
        SetupTagsAndOutterEntityId( entityCfg );
        return entityCfg;
    }
}
