/*
 * Exports a trigger configuration with a trigger_ prefixed id, tags, outer entity id and its
 * transform as location.
 */
using UnityEngine;
using EH;

[AddComponentMenu( "EpicHeroes/Entities/Trigger" )]
public class TriggerEditor : ConfigurationEditor
{
    public Trigger.Configuration entityCfg;

    public override EntityConfiguration GetConfigurationForSerialize()
    {
        SetupEntityId( entityCfg, "trigger_" );
        SetupTagsAndOutterEntityId( entityCfg );
        entityCfg.location = new Location( transform );
        // Location scale holds the visible gizmo radius, half of x scale times gizmo scale.
        entityCfg.location.scale = GetVisibleGizmoRadius();
        return entityCfg;
    }
}
