/*
 * Exports an outro stage configuration with an outro_ prefixed id, tags, outer entity id and world
 * x as queue order.
 */
using UnityEngine;

public class OutroStageEditor : ConfigurationEditor
{
    public OutroStage.Configuration entityCfg;

    public override EntityConfiguration GetConfigurationForSerialize()
    {
        SetupEntityId( entityCfg, "outro_" );
        SetupTagsAndOutterEntityId( entityCfg );
        entityCfg.zOrderInQueue = GetZOrder();
        return entityCfg;
    }
}
