/*
 * Base for screens that share one ItemsScreen prefab and one ItemsScreenGui, held in static
 * fields, and a static list of live item screens. Init instantiates the prefab only while no gui
 * exists, so later screens reuse it as their screen prefab. StartUp applies the slot saved for
 * this screen. When no hero is set, it schedules the heroes list to roll open once, after a 500 ms
 * delay. Shutdown passes the selected slot to every other item screen, so they open on the same
 * slot.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class UIItemsScreen : UIScreen
{
	public UIItemsScreen(UIContext context): base(context)
	{}

	static private List<UIItemsScreen> itemsScreens = new List<UIItemsScreen>();
	protected static ItemsScreenGui _screenGui = null;
	private static GameObject _itemsScreenPrefab = null;
	
	public override void Init(Transform uiCamera)
	{
        if (Application.loadedLevelName != "gui")
        {
            Application.LoadLevel("gui");
        }
		
		if( _screenGui == null ) {
			_itemsScreenPrefab = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "ItemsScreen");
			_itemsScreenPrefab.transform.parent = uiCamera;
			_itemsScreenPrefab.transform.localPosition = Vector3.zero;
			_screenGui = _itemsScreenPrefab.GetComponent(typeof(ItemsScreenGui)) as ItemsScreenGui;
		}

		// Every item screen points _screenPrefab at the same shared instance.
		_screenPrefab = _itemsScreenPrefab;
		itemsScreens.Add(this);
		isInitialized = true;
	}
	
    public override void Destroy()
	{
		base.Destroy();
		itemsScreens.Remove(this);
		// With the static gui cleared, the next Init creates a new prefab.
		_screenGui = null;
		if (showHeroesListAction != null)
		{
			showHeroesListAction.Terminate();
			showHeroesListAction = null;
		}
	}
	
	public override void StartUp()
	{
		base.StartUp();
		_screenGui.selectedGuiSlot = _onEnableGuiSlot;

		//trying to open heroes list automatically
		if (_screenGui.hero == null && showHeroesListAction == null && !_context.heroesListBeenRolled)
		{
			// The sequence waits, opens the list, marks it as rolled so the context never repeats
			// it, then clears the field.
			showHeroesListAction = new ActionSequence (new ActionDelay(500), new ActionCall(()=>{_context.sharedBackground.heroesButton.showHeroesList = true;}), new ActionCall(()=>{_context.heroesListBeenRolled = true;}), new ActionCall(()=>{showHeroesListAction = null;}));
			showHeroesListAction.Start();
		}
	}
	
	public override void Shutdown()
	{
		base.Shutdown();
		foreach (UIItemsScreen itemsScreen in itemsScreens)
		{
			if (itemsScreen != this) 
			{ 
				// The other screens store the slot for their next StartUp and do not apply it now.
				itemsScreen.SetSelectedGuiSlot (_screenGui.selectedGuiSlot);
			}
		}

		if (showHeroesListAction != null)
		{
			showHeroesListAction.Terminate();
			showHeroesListAction = null;
		}
	}
	
	public override void OnBackButtonPressed()
	{
		// Returns to the map once if backToMap was set, otherwise switches to the Heroes screen.
		if (_context.backToMap)
		{
			_context.backToMap = false;
			_context.app.SwitchToMapFromUI();
		}
		else {
			_context.SwitchScreenTo("Heroes");
		}
	}

	public override void SetCurrentHero( Hero hero)
	{
		_screenGui.hero = hero;
	}

	public void TerminatHeroesListShowing()
	{
		if (showHeroesListAction != null) {
			showHeroesListAction.Terminate();
			showHeroesListAction = null;
		}
		// Also closes the list if the delayed action already opened it.
		_context.sharedBackground.heroesButton.showHeroesList = false;
	}

	private GameAction showHeroesListAction;

	private ItemSlotGUI _onEnableGuiSlot = ItemSlotGUI.NONE;

	/// <summary>
	/// Stores the slot for the next StartUp, whereas EnableGUISlot applies a slot at once.
	/// </summary>
	public virtual void SetSelectedGuiSlot(ItemSlotGUI guiSlot)
	{
		_onEnableGuiSlot = guiSlot;
	}

	public void EnableGUISlot(ItemSlotGUI guiSlot)
	{
		_screenGui.selectedGuiSlot = guiSlot;
	}
}
