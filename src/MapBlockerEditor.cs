/*
 * Exports a map blocker configuration with a blocker_ prefixed id, tags and outer entity id.
 */
using UnityEngine;
using EH;

[AddComponentMenu( "EpicHeroes/Entities/MapBlocker" )]
public class MapBlockerEditor : ConfigurationEditor
{
    public MapBlocker.Configuration entityCfg;
    public override EntityConfiguration GetConfigurationForSerialize()
    {
        SetupEntityId( entityCfg, "blocker_" );
        SetupTagsAndOutterEntityId( entityCfg );
        return entityCfg;
    }
}
