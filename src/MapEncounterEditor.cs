/*
 * Exports a map encounter configuration with an encounter_ prefixed id, tags and outer entity id.
 */
using UnityEngine;
using EH;

[AddComponentMenu( "EpicHeroes/Entities/MapEncounter" )]
public class MapEncounterEditor : ConfigurationEditor
{
    public MapEncounter.Configuration entityCfg;
    public override EntityConfiguration GetConfigurationForSerialize()
    {
        SetupEntityId( entityCfg, "encounter_" );
        SetupTagsAndOutterEntityId( entityCfg );
        return entityCfg;
    }
}
