/*
 * Collects export configurations from this object and its descendants and saves them as one list
 * to targetAssetPath through Factory.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConfigurationExporter : MonoBehaviour
{
    public string targetAssetPath;

    public void Export()
    {
        Debug.Log( string.Format( "EXPORTING {0} to {1}...", gameObject.name, targetAssetPath ) );

        // Includes this object itself; inactive objects are skipped by default.
        var all = transform.GetComponentsInChildren<Transform>();
        List<EntityConfiguration> entities = new List<EntityConfiguration>();

        foreach ( var child in all )
        {
            // Only the first ConfigurationEditor on each object is exported.
            var conf = child.gameObject.GetComponent<ConfigurationEditor>();
            if ( conf != null )
            {
                entities.Add( conf.GetConfigurationForSerialize() );
            }
        }

        Factory.SaveEntityConfigurationList( entities, targetAssetPath );
    }
}
