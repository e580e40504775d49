/*
 * Builds the bottom bar shared by the screens: the heroes button on the left, and one
 * ToScreenButton per screen name from the context, aligned to the right. Init must run first,
 * because it stores the context and shop config that PlaceButtons reads. PlaceButtons destroys and
 * rebuilds every tab button, keyed by screen name. The lookup, counter and sale-badge methods find
 * nothing for unknown names and return null or false. Each tab press is raised again as
 * ScreenButtonPressed with that button's screen name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SharedBackground : MonoBehaviour 
{
	public event Action<string> ScreenButtonPressed;
	
	public Transform bottomLeft;
	public ChooseHeroButton heroesButton;

	public UISpritesAlligner tabButtonsAlligner;
	/// <summary>
	/// Holds one button per screen name, filled only by PlaceButtons.
	/// </summary>
	private Dictionary<string, ToScreenButton> tabButtons = new Dictionary<string, ToScreenButton>();
	
	private ShopConfig _shopConfig;
	private UIContext _context;
	
	public ToScreenButton GetToScreenButton(string screenName)
	{
		if (tabButtons.ContainsKey (screenName))
			return tabButtons [screenName];
		else
			return null;
	}
	
	/// <summary>
	/// Returns false for names without a tab, for example before PlaceButtons has run.
	/// </summary>
	public bool SetScreenButtonValue(string screenName, int value)
	{
		if (tabButtons.ContainsKey (screenName))
		{
			tabButtons [screenName].SetCounter(value);
			return true;
		}
		else
			return false;
	}
	
	public bool SetScreenButtonSaleBage(string screenName, ShopConfigItem shopItem)
	{
		if (tabButtons.ContainsKey (screenName))
		{
			tabButtons [screenName].SetSaleContent (shopItem);
			return true;
		}
		else
			return false;
	}
	
	public void HideButton()
	{
		UnityUtils.SetVisible (heroesButton.gameObject,false);
	}
	
	public void ShowButton()
	{
		UnityUtils.SetVisible (heroesButton.gameObject,true);
	}
	
	public void Init(UIContext context, ShopConfig shopConfig)
	{
		_context = context;
		_shopConfig = shopConfig;
		heroesButton.Init(context.app, _shopConfig);
		
		PlaceButtons();
	}

	/// <summary>
	/// Object.Destroy takes effect at the end of the frame, so heroesButton can still be shut down
	/// after this call.
	/// </summary>
	public void Shutdown () {
		Destroy(gameObject);
		heroesButton.Shutdown();
		heroesButton = null;
		ScreenButtonPressed = null;
	}

	public void PlaceButtons()
	{
		foreach (KeyValuePair<string, ToScreenButton> pair in tabButtons) {
			Destroy(pair.Value.gameObject);
				}
		// Cleared after the objects are destroyed, so stale entries never point at destroyed
		// buttons.
		tabButtons.Clear ();
		
		UnityUtils.SetVisible(heroesButton.gameObject,true);
		heroesButton.RefreshHeroesList();
		float heroesButtonWidth = heroesButton.GetComponent<UIButton>().width;
		float fullWidth = heroesButtonWidth;

		foreach (string screenName in _context.GetToScreenButtonsNames())
		{
			GameObject buttonGO = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "ToScreenButton");
			tabButtonsAlligner.AddSprite(buttonGO.GetComponent<SpriteRoot>());
			ToScreenButton button = buttonGO.GetComponent<ToScreenButton>();
			button.OnNamedButtonPressed += OnScreenButtonPressed;
			// The screen name is kept as the button's data and also serves as its localization
			// key.
			button.data = screenName;
			button.SetText(Zenmetor.Localization.Strings.GetString(button.data));
			tabButtons[screenName] = button;
			fullWidth += button.size.x;
		}
		
		float ezWidth = UIScreen.GetEZWidth();
		float freeWidth = ezWidth - UIScreen.uiColumnWidth * 2;
		
		// The heroes button's centre sits half its width plus 15 units right of the left border,
		// at half its height.
		float heroesButtonX = UIScreen.GetLeftBorder().x + heroesButtonWidth/2+15;
		heroesButton.transform.localPosition = new Vector3(
			heroesButtonX, heroesButton.GetComponent<UIButton>().height/2, heroesButton.transform.localPosition.z);
		
		// Centres the aligner so its right end meets the right border. For example, a length of
		// 600 at border x 1500 gives a centre of 1200.
		float tabButtonsAllignerX = UIScreen.GetRightBorder().x - tabButtonsAlligner.GetLength()/2;
		tabButtonsAlligner.transform.localPosition = new Vector3(
			tabButtonsAllignerX, tabButtonsAlligner.GetMaxSize()/2, tabButtonsAlligner.transform.localPosition.z);
		// The Store tab shows the item with the longest sale while itemsSale is on, and null
		// clears the badge. If there is no Store tab, the call returns false and nothing changes.
		if (_context.GetConfigItem().itemsSale.Value)
		{
			SetScreenButtonSaleBage("Store", _context.ItemWithLongestSale());
		}
		else
		{
			SetScreenButtonSaleBage("Store", null);
		}


	}
	
	private void OnScreenButtonPressed(string buttonName)
	{
		LangUtils.InvokeEvent(ScreenButtonPressed, buttonName);
	}

}
