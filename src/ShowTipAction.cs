/*
 * A game action that shows a tip window built from a Profile and ends according to the profile's
 * behaviour. Start picks the depth and portrait, instantiates the plain or portrait window under
 * the profile's UI camera, fills it, and subscribes to taps and the app's per-frame update. A
 * timer profile hides the window when showTime runs out. A touch profile hides it on the window's
 * tap. A hide-by-touch profile hides it on any touch and shows it again after hideDelay. Ending
 * waits for the hide animation through OnHideFinish. Release raises actionFinished, unsubscribes
 * and destroys the window.
 */
using System;
using UnityEngine;

public class ShowTipAction : GameAction
{
	public event Action actionFinished;
	
	private TipWindow _tipWindow;
	private Profile _profile;
	
	private float _hidedTime = 0f;
	private float _showTime = 0f;
	
	private App _app;

	public ShowTipAction(App app, Profile profile)
	{
		_profile = profile;
		_app = app;
	}

	/// <summary>
	/// Lets the owner end the action from outside. DESTROY_BY_CALL profiles need this, because no
	/// handler here ends them.
	/// </summary>
	public void HideAndFinish()
	{
		_tipWindow.Hide();
		_tipWindow.OnHideFinish += Finish;
	}
	
	public override void Start()
	{
		base.Start();
		
		//depth of window
		float depth = _profile.depth;
		// NaN means the depth is unset. It then becomes 60 when the map context has started,
		// otherwise 0.
		if (float.IsNaN(_profile.depth))
			depth = _app.mapCtx.started ? 60 : 0;

		//update image path
		if (_profile.portraitRefID != string.Empty)
		{
			// A found hero replaces portraitTexturePath with that hero's portrait path:
			// uiTexturesPath + Heroes/ + texturePortrait + Std.
			var hero = Reference.Find<ClassHeroRef>(_profile.portraitRefID);
			
			if (hero != null)
			{
				_profile.portraitTexturePath = App.uiTexturesPath + "Heroes/" + hero.texturePortrait + "Std";
			}
		}
		
		GameObject windowGO = null;
		// An empty path selects the plain window and any other path selects the portrait window,
		// so the hero lookup above must run first.
		if (_profile.portraitTexturePath == string.Empty)
			windowGO = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "TipWindow");
		else 
			windowGO = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "TipWindowPortrait");
		windowGO.transform.parent = _profile.uiCamera.transform;
		windowGO.transform.localPosition = new Vector3(0, 0, depth);
		
		//create window
		_tipWindow = windowGO.GetComponent(typeof(TipWindow)) as TipWindow;
		// The flag tells the window whether a touch should close it, which is true only for
		// DESTROY_BY_TOUCH.
		_tipWindow.SetBehaviour(_profile.align, _profile.behaviour == Profile.Behaviour.DESTROY_BY_TOUCH, _profile.rollTime);
		
		//load window show time
		if (_profile.behaviour == Profile.Behaviour.DESTROY_BY_TIMER)
			_showTime = _profile.showTime;
			
		//update image path
		if (_profile.portraitRefID != string.Empty)
		{
			var hero = Reference.Find<ClassHeroRef>(_profile.portraitRefID);
			
			if (hero != null)
			{
				_profile.portraitTexturePath = App.uiTexturesPath + "Heroes/" + hero.texturePortrait + "Std";
			}
		}
		
		//setup content
		_tipWindow.SetContent(_profile.title, _profile.description, _profile.portraitTexturePath);
		
		//handlers
		_tipWindow.TapToContinuePressed += WindowTap_Handler;
		// Handle_Update runs every frame until the timer fires or Release unsubscribes it.
		UnityApplication.Instance().OnUpdate += Handle_Update;
		
		//show window
		_tipWindow.Show();
	}
	
	private void WindowTap_Handler()
	{
		// Taps are ignored unless the profile is DESTROY_BY_TOUCH.
		if (_profile.behaviour == Profile.Behaviour.DESTROY_BY_TOUCH)
		{
			_tipWindow.Hide();
			_tipWindow.OnHideFinish += Finish;
		}
	}
	
	private void Handle_Update()
	{
		if(_profile.behaviour == Profile.Behaviour.DESTROY_BY_TIMER) {
			_showTime -= Time.deltaTime;
			// Finish is called from the window's hide callback, so the action ends only after the
			// hide animation; the hide waits until the window has rolled on, as Hide ignores a roll.
			if (_showTime < 0 && _tipWindow.shown)
			{
					// Zeroing the timer and unsubscribing make the hide and the Finish
					// subscription happen once.
					_showTime = 0;
					UnityApplication.Instance().OnUpdate -= Handle_Update;
					_tipWindow.Hide();
					_tipWindow.OnHideFinish += Finish;
			}
		} else 
		if(_profile.behaviour == Profile.Behaviour.HIDE_BY_TOUCH) {
			// A held touch or left mouse button counts on every frame, so holding keeps the window
			// hidden and keeps resetting the delay.
			bool touched = Input.touchCount > 0 || Input.GetMouseButton(0); 
			if(touched) {
				_hidedTime = 0;
				_tipWindow.Hide();
			}
			
			if(!_tipWindow.shown) {
				// Time spent hidden accumulates until it passes hideDelay (2 s by default), then
				// the window is shown again.
				if(_hidedTime <= _profile.hideDelay) {
					_hidedTime += Time.deltaTime;
				} else {
					_tipWindow.Show ();
				}
			}
		}
	}
	
	protected override void Release()
	{
		// The null check makes a repeated Release, or one before Start, skip the event and the
		// destroy.
		if (null != _tipWindow)
		{
			LangUtils.InvokeEvent(actionFinished);
			actionFinished = null;
			UnityApplication.Instance().OnUpdate -= Handle_Update;
			
			// DestroyImmediate removes the window at once rather than at the end of the frame.
			GameObject.DestroyImmediate(_tipWindow.gameObject);
			_tipWindow = null;
		}
		
		_app = null;
		
		base.Release();
	}
	
	//PROFILE CLASS
	
	public class Profile 
	{
		public enum Behaviour {DESTROY_BY_TIMER, DESTROY_BY_TOUCH, DESTROY_BY_CALL, HIDE_BY_TOUCH}
		
		public string title;
		public string description;
		
		private Camera _uiCamera;
		
		public TipWindow.Align align = TipWindow.Align.BOTTOM;
		public string portraitTexturePath = string.Empty;
		public float rollTime = 0.5f;
		public float hideDelay = 2f;
		/// <summary>
		/// A timer profile left at -1 hides as soon as the window reports shown.
		/// </summary>
		public float showTime = -1f;
		public int dialogsCount = -1;
		public string portraitRefID = string.Empty;
		/// <summary>
		/// NaN lets Start choose the depth.
		/// </summary>
		public float depth = float.NaN;
		
		/// <summary>
		/// Always replaced by the constructor, whose parameter defaults to DESTROY_BY_TOUCH. There
		/// is no setter, so the behaviour is fixed for each profile.
		/// </summary>
		private Behaviour _behaviour = Behaviour.DESTROY_BY_CALL;
		
		public Profile(Camera uiCamera, Behaviour finishBehaviour = Behaviour.DESTROY_BY_TOUCH)
		{
			_uiCamera = uiCamera;
			_behaviour = finishBehaviour;
		}
		
		public Camera uiCamera
		{
			get { return _uiCamera; }
		}
		
		public Behaviour behaviour
		{
			get { return _behaviour; }
		}
	}
}
