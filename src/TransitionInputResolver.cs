/*
 * Lets the player tap treasure tokens during a transition: after Start subscribes to app input,
 * each touch-down, while unlocked and with time scale above 0.01, is ray-cast from the main camera
 * onto all tokens, and a hit starts a token-tap action.
 */
using UnityEngine;

public class TransitionInputResolver : GameProcess {
	private DungeonContext ctx;

	/// <summary>
	/// Starts locked, so taps are ignored until UnlockInput is called.
	/// </summary>
	private bool bLocked = true;

	public TransitionInputResolver(DungeonContext ctx)
	{
		this.ctx = ctx;
	}

	override public void Start()
	{
		base.Start();

		ctx.app.inputAdapter.OnAppInput += Handle_AppInput;
	}

	void Handle_AppInput (AppInput evt)
	{
		if (bLocked)
			return;

		if (evt is TouchDown && Time.timeScale > 0.01f)
		{
			//cast a ray from screen point into the game world
			var gameWorldRay = ctx.processes.Get<DungeonCameraController>().mainCamera.ScreenPointToRay((evt as TouchDown).Position);

			//get a token from point by ray
			var result = TokenRaycasting.RaycastTokenByScreenPoint(ctx.filter_allTokens.Get(), gameWorldRay);

			//tap
			if (result.hasHit)
			{
				//handle tap
				var action = new DungeonAction_HandleTreasureTokenTap(ctx, result.token);
				action.Start();
			}

		}

	}

	public void LockInput() {
		bLocked = true;
	}

	public void UnlockInput() {
		bLocked = false;
	}

	override protected void Release()
	{
		if (actionState == ActionState.Started)
			ctx.app.inputAdapter.OnAppInput -= this.Handle_AppInput;

		base.Release();
	}
}
