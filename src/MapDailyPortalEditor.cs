/*
 * Exports a daily portal configuration with a portal_ prefixed id, tags and outer entity id.
 */
using UnityEngine;
using EH;

[AddComponentMenu( "EpicHeroes/Entities/MapDailyPortal" )]
public class MapDailyPortalEditor : ConfigurationEditor
{
    public MapDailyPortal.PortalConfiguration entityCfg;
    public override EntityConfiguration GetConfigurationForSerialize()
    {
        SetupEntityId( entityCfg, "portal_" );
        SetupTagsAndOutterEntityId( entityCfg );
        return entityCfg;
    }
}
