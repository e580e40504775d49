/*
 * Turns app input into map actions. A one-finger tap raycasts the tokens and starts a terrain or
 * entity tap action, a one-finger drag scrolls the camera, and a pinch zooms it. Start must run
 * first: it caches the input adapter and the camera controller, finds UIManager by name, and
 * subscribes to input. Locking and UI hits are checked only when a gesture begins.
 */
using System;
using System.Linq;
using UnityEngine;

#pragma warning disable 169

#pragma warning disable 219

#pragma warning disable 414

public class MapInputResolver: GameProcess
{	
	private MapContext ctx;
	private bool bInputLocked = false;
	private InputAdapter input;
	private MapCameraController cameraController;
    private UIManager uiManager;
	private Token _exclusiveToken;
	
	public MapInputResolver( MapContext mapContext)
	{
		ctx = mapContext;
	}
	
	public override void Start ()
	{
		base.Start();
		
		input = ctx.app.inputAdapter;
		cameraController = ctx.viewProcesses.Get<MapCameraController>();
		
		input.OnAppInput += new Action<AppInput>(ProcessAppInput);

        uiManager = GameObject.Find("UIManager").GetComponent<UIManager>();
	}
	
	private void ProcessAppInput (AppInput evt)
	{
		// A drag or pinch that is already hooked keeps scrolling or zooming after a lock, because
		// ScrollMap and ZoomMap check only actionState.
		if (bInputLocked || uiManager.DidAnyPointerHitUI())
			return;
		
		if (evt is TouchTap && input.GetCurrentTouchesCount() == 1)
		{			
			Vector3 touchPos = (Vector3)(evt as TouchTap).Position;
			Ray ray = cameraController.mainCamera.ScreenPointToRay(touchPos);
			
			TokenRaycasting.RaycastResult result = TokenRaycasting.RaycastTokenByScreenPoint( ctx.filter_allTokens.Get(), ray);
			Token token = result.token;

			
			if( result.hasHit)
			{
				// While an exclusive token is set, taps on any other token are ignored.
				if (_exclusiveToken != null && _exclusiveToken != token)
				    return;
				
				// Ground tokens with a box collider start a tap at the hit point. CameraRestrict
				// tokens start no action, but the tap sound still plays for them.
				if( token.tags.Contains( "Ground") && (token.GetCollider() is BoxCollider) )
					new MapAction_HandleTerrainTokenTap( ctx, result.tokenPt).Start();
				else if( !token.tags.Contains( "CameraRestrict") )
					new MapAction_HandleEntityTokenTap( ctx, token).Start();
				
                SoundManager.PlaySound("TapOnMap");
			}
		}
		
		if (evt is TouchMove && input.GetCurrentTouchesCount() == 1)
		{
			TouchMove tm = (evt as TouchMove);
			
			// The handler stays attached for the lifetime of this gesture, and its release removes
			// it.
			tm.OnUpdate += new Action<AppInput>(ScrollMap);
			tm.OnRelease += delegate(AppInput e) {
				tm.OnUpdate -= new Action<AppInput>(ScrollMap);
			};
		}
		
		if (evt is TouchZoom)
		{
			TouchZoom tz = (evt as TouchZoom);
			
			tz.OnUpdate += new Action<AppInput>(ZoomMap);
			tz.OnRelease += delegate(AppInput e) {
				tz.OnUpdate -= new Action<AppInput>(ZoomMap);
			};
		}
	}
	
	void ZoomMap( AppInput evt)
	{
		if (ActionState.Started == actionState)
		{
			TouchZoom	touchZoom = (evt as TouchZoom);
			
			// The sign is flipped and the delta divided by 3.3, so a pinch delta of 6.6 calls
			// ZoomCamera(-2).
			ctx.viewProcesses.Get<MapCameraController>().ZoomCamera( -touchZoom.Delta/3.3f);
		}
	}
	
	void ScrollMap (AppInput evt)
	{
		if (ActionState.Started == actionState)
		{
			// Any running scroll to a token is looked up, trying MapAction_ScrollCameraToToken
			// first. During the tutorial it keeps running while the drag still moves the camera.
			GameAction scrollAction = ctx.viewActions.Get<MapAction_ScrollCameraToToken>();
			if (null == scrollAction)
				scrollAction = ctx.viewActions.Get<MapAction_ScrollCameraToTokenAndBack>();
			
			// discard scroll camera action if the input action is more important
			if (false == ctx.app.coreCtx.isTutorial)
				if (null != scrollAction)
					scrollAction.Terminate();
			
		    TouchMove touchMove = (evt as TouchMove);
			
			ctx.viewProcesses.Get<MapCameraController>().ScrollCamera( touchMove.Delta);
		}
	}
	
	protected override void Release()
	{
		if (ActionState.Started == actionState)
		{
			input.OnAppInput -= new Action<AppInput>(ProcessAppInput);
		}
		
		base.Release();
	}
	
	public void LockInput()
	{
		bInputLocked = true;
	}
	
	public void UnlockInput()
	{
		bInputLocked = false;	
	}

	public void SetExclusiveToken(Token token)
	{
		// Passing null removes the restriction.
		_exclusiveToken = token;
	}
}
