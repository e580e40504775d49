/*
 * Wraps a UI animation as a GameAction: starting plays it, its OnFinish completes the action, and
 * Release unsubscribes before dropping the reference.
 */
using UnityEngine;

public class UIAnimationAction : GameAction {
	private UIAnimationCurves _animation;

	public UIAnimationAction( UIAnimationCurves closeAnimation ) {
		_animation = closeAnimation;
	}

	public override void Start () {
		base.Start();

		_animation.Play();
		_animation.OnFinish += AnimationFinished;
	}

	private void AnimationFinished()
	{
		Finish();
	}

	protected override void Release ()
	{
		_animation.OnFinish -= AnimationFinished;
		_animation = null;

		base.Release();
	}
}
