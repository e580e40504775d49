/*
 * Exports a map hero configuration with a hero_ prefixed id, tags and outer entity id.
 */
using UnityEngine;
using EH;

[AddComponentMenu( "EpicHeroes/Entities/MapHero" )]
public class MapHeroEditor : ConfigurationEditor
{
    public MapHero.Configuration entityCfg;
    public override EntityConfiguration GetConfigurationForSerialize()
    {
        SetupEntityId( entityCfg, "hero_" );
        SetupTagsAndOutterEntityId( entityCfg );
        return entityCfg;
    }
}
