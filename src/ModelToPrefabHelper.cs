/*
 * Edit-mode tool that carries setup from an old prefab onto this object, triggered once when
 * ShouldStartProcess is ticked in the inspector. It copies selected fields of known component
 * types, adding missing components first. It clones the old Dummies child when this object has
 * none, recreates VFXProxy components on same-named descendants, and then removes itself.
 * Animation, renderers and Transform are not touched.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu( "EpicHeroes/ModelToPrefabHelper" )]
[ExecuteInEditMode]
public class ModelToPrefabHelper : MonoBehaviour
{
    /// <summary>
    /// after you clicked this, remember to attach also part at highest level which has animation component.
    /// </summary>
    public bool ShouldStartProcess;
    /// <summary>
    /// Source whose components, Dummies child and VFX proxies are copied here; it must be assigned
    /// before ticking ShouldStartProcess.
    /// </summary>
    public GameObject OldPrefab;

    private void StartProcess()
    {
        // With OldPrefab unassigned the process stops after logging, and the helper stays
        // attached.
        if( OldPrefab == null || gameObject == null )
        {
            Debug.LogError( "null objects specified for model to prefab helper" );
            return;
        }

        // Components are matched by exact type, so an existing component of that type on this
        // object is overwritten rather than a second one added.
        var comps = OldPrefab.GetComponents<Component>();
        foreach( var comp in comps )
        {
            // Transform is skipped because every object already has one; Animation and all
            // renderers, SkinnedMeshRenderer included, stay as this object has them.
            if( comp is Animation || comp is Renderer || comp is Transform || comp is SkinnedMeshRenderer )
            { continue; }
            var newComp = gameObject.GetComponent( comp.GetType() );
            if( newComp == null )
            {
                // A component added for a type CopyComponent does not handle keeps its default
                // values, and only a warning is logged.
                newComp = gameObject.AddComponent( comp.GetType() );
            }
            CopyComponent( comp, newComp );
        }

        // Dummies is cloned only when this object has none; an existing Dummies child is left as
        // it is.
        if( UnityUtils.FindChild( gameObject, "Dummies" ) == null )
        {
            var go = UnityUtils.FindChild( OldPrefab, "Dummies" );
            var dummies = ( GameObject )Instantiate( go );
            // Instantiate appends "(Clone)" to the name, so the source name is restored for later
            // lookups by name.
            dummies.name = go.name;
            // Assigning parent keeps the world pose, so local position, rotation and scale are
            // copied afterwards to match the source's placement.
            dummies.transform.parent = gameObject.transform;
            dummies.transform.localPosition = go.transform.localPosition;
            dummies.transform.localRotation = go.transform.localRotation;
            dummies.transform.localScale = go.transform.localScale;
        }

        // Proxies are recreated after components and Dummies are in place.
        CopyVFXs();

        // Removes only this helper component once the copy finishes, so the process runs at most
        // once per attachment.
        DestroyImmediate( this );
    }

    private void CopyComponent( Component oldComp, Component newComp )
    {
        // StartProcess always passes matching types, so this check only matters for other callers.
        if( oldComp.GetType() != newComp.GetType() )
        {
            Debug.LogError( "different types of components could not be copied into each other" );
            return;
        }

        // Each known type has its own copier that copies only the fields it lists; every other
        // field keeps the target's current value.
        if( oldComp is Rigidbody )
        { CopyRB( oldComp as Rigidbody, newComp as Rigidbody ); }
        else if( oldComp is CapsuleCollider )
        { CopyCapsule( oldComp as CapsuleCollider, newComp as CapsuleCollider ); }
        else if( oldComp is CharacterConfiguration )
        { CopyCharConfig( oldComp as CharacterConfiguration, newComp as CharacterConfiguration ); }
        else if( oldComp is CharacterMeshSetup )
        { CopyMeshSetup( oldComp as CharacterMeshSetup, newComp as CharacterMeshSetup ); }
        else if( oldComp is ApplyAnimationEventHandler )
        { CopyApplyAnimationEventHandler( oldComp as ApplyAnimationEventHandler, newComp as ApplyAnimationEventHandler ); }
        else if( oldComp is BallisticProjectile )
        { CopyBallisticProjectile( oldComp as BallisticProjectile, newComp as BallisticProjectile ); }
        else if( oldComp is Trailer )
        { CopyTrailer( oldComp as Trailer, newComp as Trailer ); }
        else if( oldComp is FXsAnimationEventHandler )
        { CopyFXsAnimationEventHandler( oldComp as FXsAnimationEventHandler, newComp as FXsAnimationEventHandler ); }
        else if( oldComp is ShakeAnimationHandler )
        { CopyShakeAnimationHandler( oldComp as ShakeAnimationHandler, newComp as ShakeAnimationHandler ); }
        else
        { Debug.LogWarning( "incompatible component type" ); }
    }

    /// <summary>
    /// Only isKinematic is carried over; mass, drag and constraints keep the target's values.
    /// </summary>
    private void CopyRB( Rigidbody src, Rigidbody dst )
    {
        dst.isKinematic = src.isKinematic;
    }

    /// <summary>
    /// Copies the full capsule shape and trigger flag; direction is the axis index, 0, 1 or 2 for
    /// X, Y or Z.
    /// </summary>
    private void CopyCapsule( CapsuleCollider src, CapsuleCollider dst )
    {
        dst.radius = src.radius;
        dst.center = src.center;
        dst.height = src.height;
        dst.isTrigger = src.isTrigger;
        dst.direction = src.direction;
    }

    /// <summary>
    /// Only trajectory height and the orientation flag are copied.
    /// </summary>
    private void CopyBallisticProjectile( BallisticProjectile src, BallisticProjectile dst )
    {
        dst.trajectoryHeight = src.trajectoryHeight;
        dst.followTraectoryOrientation = src.followTraectoryOrientation;
    }

    private void CopyShakeAnimationHandler( ShakeAnimationHandler src, ShakeAnimationHandler dst )
    {
        // The array is new but Array.Copy is shallow, so reference-type elements are shared with
        // the source; a null source array throws.
        dst.shakeEvents = new ShakeAnimationHandler.ShakeEvent[src.shakeEvents.Length];
        Array.Copy( src.shakeEvents, dst.shakeEvents, src.shakeEvents.Length );
    }

    private void CopyFXsAnimationEventHandler( FXsAnimationEventHandler src, FXsAnimationEventHandler dst )
    {
        dst.fxEvents = new FXsAnimationEventHandler.FXEvent[src.fxEvents.Length];
        // Same shallow copy as the shake events: new array, shared reference-type elements, and a
        // null source array throws.
        Array.Copy( src.fxEvents, dst.fxEvents, src.fxEvents.Length );
    }

    private void CopyTrailer( Trailer src, Trailer dst )
    {
        // Copies trail widths, lifetime and material reference; the material itself is shared, not
        // duplicated.
        dst.startWidth = src.startWidth;
        dst.endWidth = src.endWidth;
        dst.time = src.time;
        dst.trailMaterial = src.trailMaterial;
    }

    private void CopyCharConfig( CharacterConfiguration src, CharacterConfiguration dst )
    {
        // The list is new, but RunningAnimationBind is a class, so the bind objects themselves are
        // shared with the source component.
        dst.RunningAnimationsBinds = new List<CharacterConfiguration.RunningAnimationBind>( src.RunningAnimationsBinds );
    }

    private void CopyMeshSetup( CharacterMeshSetup src, CharacterMeshSetup dst )
    {
        dst.blinkingMaterialIndex = src.blinkingMaterialIndex;
        dst.healthBarOffset = src.healthBarOffset;
        dst.healthBarScale = src.healthBarScale;
        // A fresh array sized to the source; the Material references are shared, not duplicated.
        dst.materialsToAddToEachMesh = new Material[src.materialsToAddToEachMesh.Length];
        Array.Copy( src.materialsToAddToEachMesh, dst.materialsToAddToEachMesh, src.materialsToAddToEachMesh.Length );
        dst.shouldSetUsingLightProbes = src.shouldSetUsingLightProbes;
        dst.silhouetteMaterialIndex = src.silhouetteMaterialIndex;
    }

    private void CopyApplyAnimationEventHandler( ApplyAnimationEventHandler src, ApplyAnimationEventHandler dst )
    {
        // Copying is delegated to the handler's own CopyEventsFrom.
        dst.CopyEventsFrom( src, false );
    }

    private void CopyVFXs(){
        // Covers proxies on OldPrefab itself and all its descendants, leaving out inactive ones.
        var proxies = OldPrefab.GetComponentsInChildren<VFXProxy>();
        foreach (var proxy in proxies){
            var nm = proxy.gameObject.name;
            // Matching is by object name only; a proxy with no same-named object here is skipped.
            var target = UnityUtils.FindTransform( gameObject.transform, nm );
            if( target == null )
            { continue; }

            // A new VFXProxy is added even if the target already has one, and only AutoStart and
            // VFXId are carried over.
            var added = target.gameObject.AddComponent<VFXProxy>();
            added.AutoStart = proxy.AutoStart;
            added.VFXId = proxy.VFXId;
        }
    }

    /// <summary>
    /// With ExecuteInEditMode, Update runs in the editor when the scene changes, so ticking the
    /// checkbox starts the process.
    /// </summary>
    void Update()
    {
        if( ShouldStartProcess )
        {
            // The flag is cleared before processing, so a failed run is not retried on every
            // Update.
            ShouldStartProcess = false;
            StartProcess();
        }
    }
}
