/*
 * Previews item models on a character by instantiating the assigned prefabs under matching dummy
 * attachment points at Start. SetModel replaces whatever model already sits in that slot, so it
 * can be called again later to swap items.
 */
using UnityEngine;

[AddComponentMenu( "EpicHeroes/ItemViewer" )]
public class ItemViewer : MonoBehaviour
{

    public GameObject off_hand;
    public GameObject main_hand;
    public GameObject arrow_place;
    public GameObject quiver_place;

    public DummyMgr dummies { get; private set; }
    private System.Collections.Generic.Dictionary<DummyMgr.Type, GameObject> _extraModels = new System.Collections.Generic.Dictionary<DummyMgr.Type, GameObject>();


    void Start()
    {
        // Forces normal time speed when the viewer starts.
        Time.timeScale = 1f;
        // Dummies must exist before any SetModel call, which looks up the attachment object by
        // type.
        dummies = new DummyMgr( transform );

        if( null != off_hand )
        {
            SetModel( off_hand, DummyMgr.Type.OFF_HAND );
        }
        if( null != main_hand )
        {
            SetModel( main_hand, DummyMgr.Type.MAIN_HAND );
        }
        if( null != arrow_place )
        {
            SetModel( arrow_place, DummyMgr.Type.ARROW );
        }
        if( null != quiver_place )
        {
            SetModel( quiver_place, DummyMgr.Type.QUIVER );
        }
    }

    public void SetModel( GameObject prefab, DummyMgr.Type type )
    {
        if( _extraModels.ContainsKey( type ) && _extraModels[type] != null )
        {
            // The old model is destroyed at once, before the new one is instantiated under the
            // same dummy.
            DestroyImmediate( _extraModels[type] );
            _extraModels[type] = null;
        }

        // The child is named "Item" plus the enum name, e.g. ItemMAIN_HAND.
        _extraModels[type] = UnityUtils.InstantiatePrefabAsChild( dummies.Get( type ).gameObject, prefab, "Item" + type );
    }
}
