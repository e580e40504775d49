/*
 * Base for scene components that turn an inspector-edited entity configuration into export data.
 * Subclasses implement GetConfigurationForSerialize, calling SetupEntityId and
 * SetupTagsAndOutterEntityId to fill the id, tags and outer entity id. Helpers derive a queue
 * order from world x and collect property editors lying within the visible gizmo circle, sorted by
 * x.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class ConfigurationEditor : MonoBehaviour
{
    /// <summary>
    /// Per-object id settings edited in the inspector; SetupEntityId both reads them and writes
    /// back to them.
    /// </summary>
    public EntityId entityId = new EntityId();

    [Serializable]
    public class EntityId
    {
        public enum Source
        {
            UseSpecifiedId,
            UseObjectName,
            RandomizeOnExport
        }

        /// <summary>
        /// Placeholder value: any id containing "&lt;" is treated as not yet assigned.
        /// </summary>
        public string id = "<random>";

        public Source source = Source.RandomizeOnExport;
    }

    /// <summary>
    /// Picks cfg.id by source mode and rewrites entityId.id so the stored value reflects that mode
    /// after export.
    /// </summary>
    protected void SetupEntityId( EntityConfiguration cfg, string prefix )
    {
        if ( entityId.source == EntityId.Source.UseObjectName )
        {
            // With a "[" in the name, the id is what LangUtils extracts between "[" and "]";
            // otherwise the full object name is used.
            if ( gameObject.name.Contains( "[" ) )
            {
                cfg.id = LangUtils.ExtractSubtringInBrackets( gameObject.name, "[", "]" );
            }
            else
            {
                cfg.id = gameObject.name;
            }

            // The specified id is cleared, since the object name drives the id in this mode.
            entityId.id = string.Empty;
        }

        if ( entityId.source == EntityId.Source.UseSpecifiedId )
        {
            // An id containing "<", such as the default "<random>", is replaced once by a random
            // prefixed id that is stored back, so later exports keep it.
            if ( entityId.id.Contains( "<" ) )
            {
                // Integer Random.Range excludes the upper bound, giving seven digits from 1000000
                // to 9999998, e.g. combat_4821733.
                entityId.id = prefix + UnityEngine.Random.Range( 1000000, 9999999 );
            }
            cfg.id = entityId.id;
        }

        // A new random id is generated on every export, so it differs between exports, and the
        // stored id is reset to the placeholder.
        if ( entityId.source == EntityId.Source.RandomizeOnExport )
        {
            entityId.id = "<random>";
            cfg.id = prefix + UnityEngine.Random.Range( 1000000, 9999999 );
        }
    }


    /// <summary>
    /// Queue order is just the world x coordinate; y and z are ignored.
    /// </summary>
    protected float GetZOrder()
    {
        return transform.position.x;
    }

    protected float GetZOrder( ConfigurationPropertyEditor prop )
    {
        return prop.transform.position.x;
    }


    protected void SortPropertiesByZOrder( List<ConfigurationPropertyEditor> list )
    {
        // Ascending x; List.Sort is unstable, so editors at equal x may end up in either order.
        list.Sort( ( ConfigurationPropertyEditor i1, ConfigurationPropertyEditor i2 ) =>
        {
            var p1 = GetZOrder( i1 );
            var p2 = GetZOrder( i2 );
            if ( p1 < p2 ) return -1;
            if ( p1 > p2 ) return 1;
            return 0;
        } );
    }

    /// <summary>
    /// Searches for all properties with Z ordered
    /// </summary>
    protected List<ConfigurationPropertyEditor> GetPropertiesInsideGizmoSortedByZOrder()
    {
        var radius = GetVisibleGizmoRadius();
        var pos = transform.position;

        // Scans every ConfigurationPropertyEditor in the scene, not just children, so any editor
        // within range is picked up whatever its parent.
        var allObjects = FindSceneObjectsOfType( typeof( ConfigurationPropertyEditor ) );
        var list = new List<ConfigurationPropertyEditor>();

        foreach ( ConfigurationPropertyEditor obj in allObjects )
        {
            // Distance is measured in 3D and the test is strict, so an editor exactly on the
            // radius is excluded.
            if ( Vector3.Distance( obj.transform.position, pos ) < radius )
            {
                list.Add( obj );
            }
        }

        SortPropertiesByZOrder( list );

        return list;
    }

    protected float GetVisibleGizmoRadius()
    {
        // Half of localScale.x times GizmoScale: localScale.x 4 and GizmoScale 1 give radius 2.
        // Without an EntityGizmo on this object the call throws.
        return transform.localScale.x * GetComponent<EntityGizmo>().GizmoScale / 2.0f;
    }

    protected string GetPrefabPath( string assetName )
    {
        return null;
    }

    /// <summary>
    /// GameObject tags are custom tags WITHIN { } brackets. Supports multiple tags separated with ;
    /// </summary>
    protected void SetupTagsAndOutterEntityId( EntityConfiguration cfg )
    {
        // Tags come from both { } and [ ] parts of this object's and every ancestor's names; the
        // outer id comes from the nearest ancestor whose name has [ ].
        cfg.tags = EditorUtils.GetAllTagsUpward( transform );
        cfg.outterEntityId = EditorUtils.GetOutterEntityId( transform );
    }

    //	EXPORTER
    public abstract EntityConfiguration GetConfigurationForSerialize();
}
