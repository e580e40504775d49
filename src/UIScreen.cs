/*
 * Abstract base for UI screens. It holds the context, the screen prefab and layout helpers for a
 * fixed-height EZ camera. Each constructor registers its Name() in a static set exposed by
 * screensNames and LinkButtons. Init loads the gui scene if needed and instantiates PrefabName()
 * under the UI camera. StartUp and Shutdown then unfreeze or freeze that prefab, set started, and
 * mark this screen's tab button inactive or active. Destroy removes the prefab and clears
 * isInitialized.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UIScreen
{
	public const float EZ_CAMERA_SIZE = 640.0f;
	
	protected GameObject _screenPrefab;
	
	protected UIContext _context { get; private set; }
	
	public GameObject screenPrefab
	{
		get { return _screenPrefab; }
	}

	public abstract void SetCurrentHero( Hero hero );

	private static HashSet<string> _screensNames;
	static public float uiColumnWidth = 848.0f;
	static public float sideProportion = 0.4f;
	static public float middleProportion = 0.2f;

	public static float GetAspect()
	{
		return UnityEngine.Screen.width*1.0f / UnityEngine.Screen.height;
	}
	public static float GetEZHeight()
	{
		// The camera size is half the view height, so the height is always 1280.
		return EZ_CAMERA_SIZE * 2;
	}
	public static float GetEZWidth()
	{
		// At 16:9 this gives 1280 × 16/9 ≈ 2275.6.
		return GetEZHeight() * GetAspect();
	}
	public static float GetUIWidth()
	{
		// Both columns plus the middle gap, which equals the distance from the left border to the
		// right border.
		return uiColumnWidth*2 + (GetEZWidth() - uiColumnWidth*2) * middleProportion;
	}
	public static float GetFreeWidth()
	{
		// Space left over beside the two 848-wide columns: about 579.6 at 16:9.
		return GetEZWidth() - uiColumnWidth*2;
	}
	public static Vector3 GetLeftCenter()
	{
		// The middle of the first column: 0.4 × free width, plus half a column.
		return new Vector3(GetFreeWidth()*sideProportion + uiColumnWidth/2, GetEZHeight()/2, 0);
	}
	public static Vector3 GetLeftBorder()
	{
		return new Vector3(GetFreeWidth()*sideProportion, GetEZHeight()/2, 0);
	}
	public static Vector3 GetRightCenter()
	{
		// The middle of the second column. The column starts after 0.6 of the free width plus one
		// column, and 848 × 3/4 × 2 = 1272 is one and a half columns.
		return new Vector3(GetFreeWidth()*(sideProportion+middleProportion)+uiColumnWidth*3/4*2, GetEZHeight()/2, 0);
	}
	public static Vector3 GetRightBorder()
	{
		// At 16:9 this is 579.6 × 0.6 + 1696 ≈ 2043.8, leaving 0.4 of the free width on the right,
		// matching the left.
		return new Vector3(GetFreeWidth()*(sideProportion+middleProportion)+uiColumnWidth*2, GetEZHeight()/2, 0);
	}
	
	public static IList<string> screensNames {
		get {
			// Returns a read-only copy, so callers cannot change the registered set.
			List<string> screensNames = new List<string>();
			foreach (var name in _screensNames)
				screensNames.Add(name);
			return screensNames.AsReadOnly();
		}
	}

	public abstract void OnBackButtonPressed ();

	public UIScreen(UIContext context)
	{
		_context = context;
		isInitialized = false;
		if (_screensNames == null)
			_screensNames = new HashSet<string>();
		// Name() runs here, before any derived constructor body, so it must not depend on derived
		// fields. The set ignores duplicate names.
		_screensNames.Add(Name());
	}
	
	public virtual void Init(Transform uiCamera)
	{
        if (Application.loadedLevelName != "gui")
        {
            Application.LoadLevel("gui");
        }
		
		_screenPrefab = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + PrefabName());
	 	_screenPrefab.transform.parent = uiCamera;
		_screenPrefab.transform.localPosition = Vector3.zero;
		
		isInitialized = true;
	}
	
	public bool isInitialized { get; protected set; }

	public virtual void Destroy()
	{
		if(_screenPrefab != null)
		{
			UnityEngine.Object.Destroy(_screenPrefab);
			_screenPrefab = null;
			isInitialized = false;
		}
	}

	public bool started { get; protected set; }

	public virtual void StartUp()
	{
		// Without a prefab, StartUp does nothing and started stays unchanged.
		if (_screenPrefab == null) return;

		Freezer freezer = _screenPrefab.GetComponent<Freezer>();

		// A Freezer on the prefab is preferred to deactivating the whole hierarchy.
		if (freezer != null)
		{
			freezer.freezed = false;
		}
		else
		{
			_screenPrefab.SetActiveRecursively(true);
		}
		started = true;
		SetCurrentHero(_context.currentHero);
		// The tab for the active screen is made inactive; Shutdown makes it active again.
		ToScreenButton button = _context.sharedBackground.GetToScreenButton(Name());
		if( button != null ) {
			button.isActive = false;
		}
	}
	
	public virtual void Shutdown()
	{
		Freezer freezer = _screenPrefab.GetComponent<Freezer>();
		if (freezer != null)
		{
			freezer.freezed = true;
		}
		else
		{
			_screenPrefab.SetActiveRecursively(false);
		}
		started = false;
		ToScreenButton button = _context.sharedBackground.GetToScreenButton(Name());
		if( button != null ) {
			button.isActive = true;
		}
	}
	
	public abstract string Name();
	abstract protected string PrefabName();
	abstract protected string GetLocalizationName();
	
	public virtual SpriteRoot specialSprite()
	{
		return null;
	}

	public virtual IList<string> LinkButtons() 
	{
		return screensNames;
	}
}
