/*
 * Exports a transition stage configuration with a transition_ prefixed id, tags, outer entity id
 * and world x as queue order.
 */
using UnityEngine;

public class TransitionStageEditor : ConfigurationEditor
{
    public TransitionStage.Configuration entityCfg;

    public override EntityConfiguration GetConfigurationForSerialize()
    {
        SetupEntityId( entityCfg, "transition_" );
        SetupTagsAndOutterEntityId( entityCfg );
        entityCfg.zOrderInQueue = GetZOrder();
        return entityCfg;
    }
}
