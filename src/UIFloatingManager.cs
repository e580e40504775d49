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

	public static void AddText(string text, Vector3 position, UIFloatingStyle style)
	{
		throw new System.NotImplementedException();
	}

	public static void AddItem(ItemRef itemRef, Vector3 position, UIFloatingStyle style)
	{
		throw new System.NotImplementedException();
	}

	public static void AddCurrency(PlayerData.Currency currency, Vector3 position, UIFloatingStyle style)
	{
		throw new System.NotImplementedException();
	}
}
