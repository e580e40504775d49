/*
 * Exports a quest trigger configuration with a questTrigger_ prefixed id, tags and outer entity
 * id.
 */
using UnityEngine;
using EH;

[AddComponentMenu( "EpicHeroes/Entities/MapQuestTrigger" )]
public class MapQuestTriggerEditor : ConfigurationEditor
{
    public MapQuestTrigger.Configuration entityCfg;
    public override EntityConfiguration GetConfigurationForSerialize()
    {
        SetupEntityId( entityCfg, "questTrigger_" );
        SetupTagsAndOutterEntityId( entityCfg );
        return entityCfg;
    }
}
