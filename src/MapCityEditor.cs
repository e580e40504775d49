/*
 * Exports a map city configuration with a city_ prefixed id, tags and outer entity id.
 */
using UnityEngine;
using EH;

[AddComponentMenu( "EpicHeroes/Entities/MapCity" )]
public class MapCityEditor : ConfigurationEditor
{
    public MapCity.Configuration entityCfg;
    public override EntityConfiguration GetConfigurationForSerialize()
    {
        SetupEntityId( entityCfg, "city_" );
        SetupTagsAndOutterEntityId( entityCfg );
        return entityCfg;
    }
}
