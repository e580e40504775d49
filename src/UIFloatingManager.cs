using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the floating texts and icons over the combat (damage, heals, loot) in their styles and
/// ticks them until they have faded.
/// </summary>
public class UIFloatingManager : MonoBehaviour
{
	/// <summary>
	/// Look and motion of a floating text; see UIFloating.SetStyle.
	/// </summary>
	public class Style
	{
		public Color color = Color.white;
		public float scale = 1f;
		public Vector3 velocity;
		public bool useShadow;
		public float timeActive = 3f;
		public float fadingStartTime = 1f;
	}

	/// <summary>
	/// The style of each UIFloatingStyle, at its value; one not given here is a plain Style.
	/// </summary>
	public Style[] styles = new Style[0];

	private static UIFloatingManager _instance;
	private App _app;
	private readonly List<UIFloating> _floatings = new List<UIFloating>();

	/// <summary>
	/// The manager of the scene, or a new one kept across levels when the scene has none.
	/// </summary>
	public static UIFloatingManager Instance()
	{
		if (null == _instance)
		{
			var go = new GameObject("UIFloatingManager");
			DontDestroyOnLoad(go);
			go.AddComponent<UIFloatingManager>();
		}
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	public void InitApp(App app)
	{
		_app = app;
	}

	/// <summary>
	/// Removes every floating text that is still shown.
	/// </summary>
	public void CleanUp()
	{
		foreach (UIFloating floating in _floatings)
		{
			if (floating != null)
			{
				Destroy(floating.gameObject);
			}
		}
		_floatings.Clear();
	}

	/// <summary>
	/// Shows text at position (in the UI camera's world) in the style.
	/// </summary>
	public static void AddText(string text, Vector3 position, UIFloatingStyle style)
	{
		ScreenText floating = AssetBundlesUtils.LoadAndInstantiateUIPrefab<ScreenText>(Instance().transform);
		Instance().Add(floating, position, style);
		floating.captionText = text;
	}

	/// <summary>
	/// Shows the item's icon and name at position in the style.
	/// </summary>
	public static void AddItem(ItemRef itemRef, Vector3 position, UIFloatingStyle style)
	{
		LootView floating = AssetBundlesUtils.LoadAndInstantiateUIPrefab<LootView>(Instance().transform);
		Instance().Add(floating, position, style);
		floating.SetItem(itemRef);
	}

	/// <summary>
	/// Shows the currency's icon and amount at position in the style.
	/// </summary>
	public static void AddCurrency(PlayerData.Currency currency, Vector3 position, UIFloatingStyle style)
	{
		LootView floating = AssetBundlesUtils.LoadAndInstantiateUIPrefab<LootView>(Instance().transform);
		Instance().Add(floating, position, style);
		floating.SetCurrency(currency);
	}

	private void Add(UIFloating floating, Vector3 position, UIFloatingStyle style)
	{
		floating.position = position;
		floating.SetStyle(GetStyle(style));
		floating.OnFinish += Handle_FloatingFinish;
		_floatings.Add(floating);
	}

	private Style GetStyle(UIFloatingStyle style)
	{
		int index = (int)style;
		return index < styles.Length && styles[index] != null ? styles[index] : new Style();
	}

	void Update()
	{
		// A floating that finishes leaves the list while it is ticked.
		foreach (UIFloating floating in _floatings.ToArray())
		{
			floating.Tick(Time.deltaTime);
		}
	}

	private void Handle_FloatingFinish(UIFloating floating)
	{
		floating.OnFinish -= Handle_FloatingFinish;
		_floatings.Remove(floating);
		Destroy(floating.gameObject);
	}
}
