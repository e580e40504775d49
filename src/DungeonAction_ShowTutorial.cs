/*
 * Shows the tutorial screen and stays running until that screen raises TutorialFinished. Then it
 * clears the dungeon popup flag, marks core data for saving and finishes. Release unsubscribes and
 * resets the cached prefab.
 */
using UnityEngine;

public class DungeonAction_ShowTutorial : GameAction
{
	private DungeonContext ctx;
	private GameObject _tutorialWnd;
	private GameObject _prefab;

	public DungeonAction_ShowTutorial (DungeonContext ctx)
	{
		this.ctx = ctx;
	}

	public override void Start ()
	{
		base.Start ();
		_prefab = AssetBundlesUtils.LoadPrefab (App.uiPath + "TutorialScreen");
		_tutorialWnd = GameObjectCache.Instantiate (_prefab);
		// Finish is called only from Handle_Close, so the action lasts as long as the screen.
		_tutorialWnd.GetComponent<TutorialScreen>().TutorialFinished += Handle_Close;
	}

	void Handle_Close ()
	{
		// The popup flag is cleared only if a tutorial exists. The core save flag is set either
		// way.
		if (ctx.app.coreCtx.tutorial != null)
			ctx.app.coreCtx.tutorial.showDungeonPopup = false;
		ctx.app.saveFlags.Set (SaveManager.SaveType.Core);
		Finish ();
	}

	protected override void Release ()
	{
		// Cleanup happens only if Start made the window. Unsubscribing first stops a late event
		// from finishing a released action.
		if (null != _tutorialWnd)
		{
			_tutorialWnd.GetComponent<TutorialScreen>().TutorialFinished -= Handle_Close;
			GameObjectCache.Reset (_prefab);
			_tutorialWnd = null;
		}
		base.Release ();
	}
}
