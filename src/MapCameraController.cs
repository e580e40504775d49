/*
 * Creates the map camera from a prefab and moves it every frame from the app's OnUpdate event,
 * which Init subscribes to, so Init must run before any other call touches the camera transform.
 * Each frame the camera follows a focused token from a fixed offset and height, glides on scroll
 * inertia, and then has the ground point below it clamped to an optional box collider. Scrolling
 * and teleporting drop any token focus, and a forced lock makes both of them do nothing until it
 * is lifted.
 */
using UnityEngine;
using System;

#pragma warning disable 169

#pragma warning disable 219

#pragma warning disable 414

public class MapCameraController : GameProcess
{
	/// <summary>
	/// Min and max are both 80, so the clamp in ApplyRestrictions puts the height back to 80 after
	/// any ZoomCamera change.
	/// </summary>
	public const float SpectatingHeight_Min = 80f;
	public const float SpectatingHeight_Max = 80f;
	
	public float SpectatingHeight_Cur = 80f;
	public float SpectatingOffsetX = 0f;							//30f for old perspective
	public float SpectatingOffsetZ = 90f;							//-45f for old perspective
	public float FOV = 30f;											//60f for old perspective
	public float ScrollingSensitivity = .5f;						//.3f for old perspective
	
	/// <summary>
	/// Direction of the last drags, always scaled to length 0.5 or zero, used for the glide after
	/// scrolling.
	/// </summary>
	private Vector2 inertion = Vector2.zero;
	/// <summary>
	/// Seconds of glide left; ScrollCamera sets it to 0.2 and Update counts it down.
	/// </summary>
	private float inertionFactor = 0f;
	private BoxCollider restrictionsCollider = null;
	
	// Members
	private MapContext ctx = null;
	private Camera camera = null;
	private Transform tfmCamera = null;
	private Token focusedToken = null;
	private bool forcedLock = false;
	
	public MapCameraController(MapContext mapContext)
	{
		ctx = mapContext;
	}
	
	public Camera mainCamera
	{
		get
		{
			return this.camera;
		}
	}
	
	public override void Start()
	{
		base.Start();
	}
	
	public void Init()
	{
		//Create camera
		GameObject cameraRoot = UnityUtils.GetOrCreateRootNode( "Cameras" );
		GameObject cameraGameObject = UnityUtils.InstantiatePrefabAsChild( cameraRoot, 
			(GameObject)Resources.Load( "Entities/Map/Cameras/MapCamera" ), "MapCamera" );
		UIObjectLocator uiObjectLocator = cameraGameObject.GetComponent<UIObjectLocator>();
		if (uiObjectLocator != null)
			uiObjectLocator.Init(this.ctx.app);
		
		camera = cameraGameObject.GetComponent<Camera>();
		camera.fov = FOV;
		camera.nearClipPlane = UnityApplication.Instance().Android_CameraNearPlane;
		tfmCamera = camera.transform;
		
		// Starting position, used until the camera focuses on a token, teleports or scrolls.
		tfmCamera.position = new Vector3( 30f, 100f, 30f);
		
		Camera.SetupCurrent( camera );

		ctx.app.unityApplication.OnUpdate += new System.Action( Update );
	}
	
	protected override void Release()
	{
		if (ActionState.Started == actionState)
		{
			// A new delegate for the same method compares equal to the one added in Init, so this
			// removes that subscription.
			ctx.app.unityApplication.OnUpdate -= new System.Action( Update );
			
			ReleaseFocus();
			
			UnityEngine.Object.Destroy(camera.gameObject);
		}
		
		base.Release();
	}
	
	private void Update()
	{
		if (focusedToken != null)
		{
			Transform tokenTransform = focusedToken.GetTransform();
			tfmCamera.localPosition = 
				new Vector3( tokenTransform.position.x + SpectatingOffsetX, 
				             SpectatingHeight_Cur, 
				             tokenTransform.position.z + SpectatingOffsetZ);

			tfmCamera.LookAt(tokenTransform);
		}
		
		// Reapplies the app's near plane whenever it differs from the camera's, so later changes
		// to that setting reach the camera.
		if (camera.nearClipPlane != UnityApplication.Instance().Android_CameraNearPlane)
		{
			camera.nearClipPlane = UnityApplication.Instance().Android_CameraNearPlane;
		}
		
		if (inertionFactor>0)
		{	
			// The step shrinks linearly. With factor 0.2, inertion length 0.5 and sensitivity 0.5,
			// a 0.016 s frame leaves 0.184 and moves 0.5*0.5*0.184 = 0.046 units.
			inertionFactor-= Time.deltaTime;
			tfmCamera.position = new Vector3(tfmCamera.position.x + inertion.x*ScrollingSensitivity*inertionFactor, 
				             SpectatingHeight_Cur, 
				             tfmCamera.position.z + inertion.y*ScrollingSensitivity*inertionFactor);
		}
		
		// Runs after both following and gliding, so neither can leave the allowed area.
		ApplyRestrictions();
	}
	
	private void ApplyRestrictions()
	{
		SpectatingHeight_Cur = Mathf.Clamp(SpectatingHeight_Cur, SpectatingHeight_Min, SpectatingHeight_Max);
		if (restrictionsCollider != null)
		{
			Bounds restrictionsBounds = restrictionsCollider.bounds;
			Vector3 point = tfmCamera.position;
			// The offset is removed before clamping so the bounds limit the viewed ground point,
			// not the camera. With offsetZ 90 and bounds z from 0 to 100, camera z 200 gives
			// ground 110, which clamps to 100, so the camera ends at z 190.
			point.x = Mathf.Clamp( point.x - SpectatingOffsetX, restrictionsBounds.min.x, restrictionsBounds.max.x ) + SpectatingOffsetX;
			point.y = SpectatingHeight_Cur;
			point.z = Mathf.Clamp( point.z - SpectatingOffsetZ, restrictionsBounds.min.z, restrictionsBounds.max.z ) + SpectatingOffsetZ;
			tfmCamera.position = point;
		}
	}
	
	public void SetRestrictions(BoxCollider restrictionsCollider)
	{
		this.restrictionsCollider = restrictionsCollider;
	}
	
	public Vector3 GetGroundPosition()
	{
		// Inverse of the offset used when positioning, giving the ground point the camera looks
		// at, at height 0.
		return new Vector3( tfmCamera.position.x - SpectatingOffsetX,
		            		0,
		            		tfmCamera.position.z - SpectatingOffsetZ);
	}
	
	public void TeleportCameraToPoint( UnityEngine.Vector3 point)
	{
		if (forcedLock)
			return;
		
		ReleaseFocus();
		
		if (null == tfmCamera)
			return;
        
		tfmCamera.localPosition = new Vector3( point.x + SpectatingOffsetX,
                                               SpectatingHeight_Cur,
                                               point.z + SpectatingOffsetZ);
        
		tfmCamera.LookAt(point);
		
		ApplyRestrictions();
	}

	public void ZoomCamera( float delta)
	{
		SpectatingHeight_Cur+= delta;
		ApplyRestrictions();	
	}
	
	private void ReleaseFocus()
	{
		if (focusedToken!=null)
		{
			// Unsubscribes first, so that destroying the old token later cannot clear a newer
			// focus.
			focusedToken.OnDestroy -= OnFocusedTokenDestroyed;
		}
		focusedToken = null;
		// Also ends any forced lock, so every lock call starts unforced.
		forcedLock = false;
	}
	
	public void LockCameraOnToken( Token token)
	{
		ReleaseFocus();

		focusedToken = token;
		if (token!=null)
		{
			token.OnDestroy+= OnFocusedTokenDestroyed;
		}
	}

	public void LockCameraOnTokenForced( Token token)
	{
		ReleaseFocus();

		focusedToken = token;
		if (token!=null)
		{
			token.OnDestroy+= OnFocusedTokenDestroyed;
		}
		// Set after ReleaseFocus, which would otherwise clear it.
		forcedLock = true;
	}
	
	public void UnforceLocking()
	{
		forcedLock = false;		
	}
	
	void OnFocusedTokenDestroyed ()
	{
		// Only the focus is dropped; a forced lock stays on and keeps blocking scroll and teleport
		// until UnforceLocking.
		focusedToken = null;
	}
	
	internal void ScrollCamera (Vector2 delta) {
		
		if (forcedLock)
		return;
	
		ReleaseFocus();
		tfmCamera.position = new Vector3( tfmCamera.position.x + delta.x*ScrollingSensitivity, SpectatingHeight_Cur, tfmCamera.position.z + delta.y*ScrollingSensitivity );
		
		// Blends 80% of the old direction with 20% of the new drag and keeps only the direction.
		// Old (0,0.5) and delta (10,0) give (2,0.4), which becomes about (0.49,0.098).
		inertion = inertion*0.8f+delta*0.2f;
		inertion.Normalize();
		inertion*=0.5f;
		inertionFactor=0.2f;
		

		ApplyRestrictions();
	}
}
