/*
 * Exports an area configuration with an area_ prefixed id, tags, outer entity id and its transform
 * as location.
 */
using UnityEngine;
using EH;

[AddComponentMenu( "EpicHeroes/Entities/Area" )]
public class AreaEditor : ConfigurationEditor
{
    public Area.Configuration entityCfg;

    public override EntityConfiguration GetConfigurationForSerialize()
    {
        SetupEntityId( entityCfg, "area_" );
        SetupTagsAndOutterEntityId( entityCfg );
        entityCfg.location = new Location( transform );
        // Location scale holds the visible gizmo radius.
        entityCfg.location.scale = GetVisibleGizmoRadius();
        return entityCfg;
    }
}
