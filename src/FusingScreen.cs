/*
 * Shows the fusing screen, whose content comes from the FusingGui component on the screen prefab.
 * Init must run first because it fetches and initializes that component, and the later calls
 * forward to it: SetCurrentItem passes the item, StartUp refreshes the content and Shutdown shuts
 * it down. The back button returns to the Inventory screen.
 */
using UnityEngine;
using Zenmetor.QuestSystem;

public class FusingScreen : UIScreen {
	FusingGui _gui;

	public FusingScreen(UIContext context) : base(context) {}

	public override void Init(Transform uiCamera) {
		base.Init(uiCamera);
		_gui = _screenPrefab.GetComponent<FusingGui>();
		_gui.Init(_context.app.coreCtx);
	}

	public void SetCurrentItem(MetaRunicItem runicItem) {
		_gui.SetItem(runicItem);
	}

	public override void Destroy() {
		// The reference is cleared before base.Destroy runs, so nothing on this screen can reach
		// the GUI afterwards.
		_gui = null;

		base.Destroy();
	}

	public override void StartUp() {
		base.StartUp();
		_gui.UpdateContent();
	}

	public override void Shutdown() {
		base.Shutdown();
		_gui.Shutdown();
	}

	/// <summary>
	/// This screen ignores hero changes; it shows only the item given through SetCurrentItem.
	/// </summary>
	public override void SetCurrentHero(Hero hero) {
	}

	public override void OnBackButtonPressed() {
		_context.SwitchScreenTo("Inventory");
	}

	public override string Name() { return "Fusing"; }
	
	protected override string GetLocalizationName() {
		return Zenmetor.Localization.Strings.GetString("Fusing");
	}

	protected override string PrefabName() { return "FusingScreen"; }
}
