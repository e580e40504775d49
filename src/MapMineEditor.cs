/*
 * Exports a map mine configuration with a mine_ prefixed id, tags and outer entity id.
 */
using UnityEngine;
using EH;

[AddComponentMenu( "EpicHeroes/Entities/MapMine" )]
public class MapMineEditor : ConfigurationEditor
{
    public MapMine.Configuration entityCfg;
    public override EntityConfiguration GetConfigurationForSerialize()
    {
        SetupEntityId( entityCfg, "mine_" );
        SetupTagsAndOutterEntityId( entityCfg );
        return entityCfg;
    }
}
