/*
 * Exports a token configuration with a token_ prefixed id, tags, outer entity id, its transform as
 * location and its hierarchy path.
 */
using UnityEngine;
using EH;

[AddComponentMenu( "EpicHeroes/Entities/Token" )]
public class TokenEditor : ConfigurationEditor
{
    public Token.Configuration entityCfg;

    public override EntityConfiguration GetConfigurationForSerialize()
    {
        SetupEntityId( entityCfg, "token_" );
        SetupTagsAndOutterEntityId( entityCfg );
        entityCfg.location = new Location( transform );
        // Unlike area, spawn and trigger, the location scale is not overwritten with the gizmo
        // radius.
        entityCfg.scenePath = UnityUtils.GetPath( transform );
        return entityCfg;
    }
}
