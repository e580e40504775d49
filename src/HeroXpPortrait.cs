/*
 * Displays a hero's portrait on a post-battle XP screen and animates it in steps. Awake builds the
 * portrait from a prefab under portraitOffset. SetContent hides every plate, label and overlay,
 * then re-shows only those that match the HeroBattleResult's state before the battle. Each nested
 * action drives one animation against the shared public fields of a single HeroXpPortrait. It
 * reports completion through Finish or Done when its curve or flash raises OnFinish.
 */
using Zenmetor.Localization;
using UnityEngine;

public class HeroXpPortrait : MonoBehaviour
{
	public SpriteText leftLevelText;

	public SpriteText rightLevelText;

	public GameObject leftLevelPlate;

	public GameObject rightLevelPlate;

	public SpriteText messageText;

	public Transform portraitOffset;

	public GameObject deadSymbol;

	public GameObject darkOvelay;

	public UIAnimationCurves appearCurves;

	public UIAnimationCurves appearXpCurves;

	public SpriteText xpLabel;

	public UIProgressBar xpProgressBar;

	public HeroPortraitStd portrait;

	private HeroBattleResult _battleResult;

	private void Awake()
	{
		// The portrait is instantiated at runtime, so the portrait field is only set once Awake
		// has run. Its local position is zeroed so it sits exactly on portraitOffset.
		GameObject portraitObject = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "HeroesPortraits/HeroPortrait");
		portraitObject.transform.parent = portraitOffset;
		portraitObject.transform.localPosition = Vector3.zero;
		portrait = portraitObject.GetComponent<HeroPortraitStd>();
		portrait.portrait.SetSize(195f, 195f);
	}

	/// <summary>
	/// The view is reset first, so a reused portrait carries nothing over from an earlier result.
	/// With a null result or a dead hero only the portrait stays visible, because
	/// Action_AnimateDeath is what reveals the dead symbol and overlay.
	/// </summary>
	public void SetContent(App app, ClassHeroRef heroRef, HeroBattleResult result)
	{
		_battleResult = result;
		portrait.SetContent(heroRef);
		UnityUtils.SetVisible(deadSymbol, false);
		UnityUtils.SetVisible(darkOvelay, false);
		UnityUtils.SetVisible(leftLevelPlate, false);
		UnityUtils.SetVisible(xpLabel.gameObject, false);
		UnityUtils.SetVisible(xpProgressBar.gameObject, false);
		UnityUtils.SetVisible(messageText.gameObject, false);
		UnityUtils.SetVisible(rightLevelPlate, false);
		if (result == null)
		{
			return;
		}
		if (result.dead)
		{
			return;
		}
		// A hero that already needed training is shown in its final state at once: the old level
		// on the left plate, the next level on the right, plus the message and dark overlay. For
		// example, oldLevel 4 gives plates 4 and 5.
		if (result.oldTrainingState == Hero.TrainingState.NEED)
		{
			messageText.Text = Strings.GetString("IDS_NEED_TRAINING_LABEL");
			rightLevelText.Text = (result.oldLevel + 1f).ToString();
			leftLevelText.Text = result.oldLevel.ToString();
			UnityUtils.SetVisible(messageText.gameObject, true);
			UnityUtils.SetVisible(rightLevelPlate, true);
			UnityUtils.SetVisible(leftLevelPlate, true);
			UnityUtils.SetVisible(darkOvelay, true);
			return;
		}
		// Otherwise only the right plate shows, holding the old level. A hero already at maximum
		// level also gets the maximum-level message.
		if (result.oldMaximumLevel)
		{
			messageText.Text = Strings.GetString("IDS_HERO_MAXIMUM_LEVEL_LABEL");
			UnityUtils.SetVisible(messageText.gameObject, true);
		}
		UnityUtils.SetVisible(rightLevelPlate, true);
		rightLevelText.Text = result.oldLevel.ToString();
	}

	public class Action_AnimatePortraitAppear : GameAction
	{
		private HeroXpPortrait _portrait;

		/// <summary>
		/// Sampling at time 0 poses the portrait at the start of its appear animation as soon as
		/// the action is created, before Start plays it.
		/// </summary>
		public Action_AnimatePortraitAppear(HeroXpPortrait portrait)
		{
			_portrait = portrait;
			_portrait.appearCurves.CollectElements();
			_portrait.appearCurves.Sample(0f);
		}

		public override void Start()
		{
			base.Start();
			// The handler is removed in OnFinished so that a later play of the same curves cannot
			// finish this action a second time.
			_portrait.appearCurves.OnFinish += OnFinished;
			_portrait.appearCurves.Play();
		}

		private void OnFinished()
		{
			_portrait.appearCurves.OnFinish -= OnFinished;
			Finish();
		}
	}

	public class Action_AnimateXpAppear : GameAction
	{
		private HeroXpPortrait _portrait;

		private HeroBattleResult _result;

		public Action_AnimateXpAppear(HeroXpPortrait portrait, HeroBattleResult result)
		{
			_portrait = portrait;
			_result = result;
		}

		public override void Start()
		{
			base.Start();
			// The bar is shown only for a hero whose id is not PREVIEW and who received XP. Its
			// fill starts at the pre-battle fraction of the level, e.g. 30 of 120 gives 0.25.
			UnityUtils.SetVisible(_portrait.xpProgressBar.gameObject, _result.hero.id != "PREVIEW" && _result.receivedXP > 0f);
			_portrait.xpProgressBar.Value = _result.oldDeltaXP / _result.oldNextLevelDeltaXP;
			_portrait.appearXpCurves.CollectElements();
			_portrait.appearXpCurves.OnFinish += OnFinished;
			_portrait.appearXpCurves.Play();
		}

		private void OnFinished()
		{
			_portrait.appearXpCurves.OnFinish -= OnFinished;
			// The label follows the same visibility rule and starts empty. Action_AnimateXpFill
			// writes the counted amount into it.
			UnityUtils.SetVisible(_portrait.xpLabel.gameObject, _result.hero.id != "PREVIEW" && _result.receivedXP > 0f);
			_portrait.xpLabel.Text = string.Empty;
			Finish();
		}
	}

	/// <summary>
	/// Counts the gained XP up on the label and bar each frame, using _deltaTime from the base
	/// class, and calls Done when the count reaches its target.
	/// </summary>
	public class Action_AnimateXpFill : CraftingDialog.Action_Updatable
	{
		private HeroXpPortrait _portrait;

		private HeroBattleResult _result;

		private string _addXPFormat;

		private float _speed;

		private float _currentValue;

		private float _receivedValue;

		public Action_AnimateXpFill(App app, HeroXpPortrait portrait, HeroBattleResult result)
			: base(app)
		{
			_addXPFormat = Strings.GetString("IDS_ADD_XP_LABEL");
			_portrait = portrait;
			_result = result;
		}

		public override void Start()
		{
			base.Start();
			_currentValue = 0f;
			_receivedValue = _result.receivedXP;
			// The target is capped at what is left of the current level, so the bar never passes
			// full. With oldDeltaXP 100, oldNextLevelDeltaXP 120 and receivedXP 50, the target is
			// 20.
			if (_receivedValue + _result.oldDeltaXP > _result.oldNextLevelDeltaXP)
			{
				_receivedValue = _result.oldNextLevelDeltaXP - _result.oldDeltaXP;
			}
			// Speed scales with the level's XP span, so filling a whole span always takes 0.5 time
			// units whatever its size. A span of 0 or less falls back to 10.
			if (_result.oldNextLevelDeltaXP > 0f)
			{
				_speed = _result.oldNextLevelDeltaXP * 2f;
			}
			else
			{
				_speed = 10f;
			}
		}

		protected override void OnUpdate()
		{
			_currentValue += _deltaTime * _speed;
			// Clamping before the check makes the last frame land exactly on the target and call
			// Done on that same frame. A target of 0 finishes on the first update.
			if (_currentValue > _receivedValue)
			{
				_currentValue = _receivedValue;
			}
			_portrait.xpLabel.Text = string.Format(_addXPFormat, Mathf.RoundToInt(_currentValue));
			_portrait.xpProgressBar.Value = (_result.oldDeltaXP + _currentValue) / _result.oldNextLevelDeltaXP;
			if (_currentValue >= _receivedValue)
			{
				Done();
			}
		}
	}

	public class Action_AnimateXpProgressDisappear : GameAction
	{
		private HeroXpPortrait _portrait;

		private UIAnimationCurves _curves;

		public Action_AnimateXpProgressDisappear(HeroXpPortrait portrait)
		{
			_portrait = portrait;
			_curves = _portrait.xpProgressBar.GetComponent<UIAnimationCurves>();
		}

		public override void Start()
		{
			base.Start();
			// The bar's own appear curves are reused in reverse. Scale stays animated and vertical
			// movement is switched off. The alpha curve is replaced by one whose key values are
			// mirrored (v becomes 1 - v), so a 0-to-1 fade-in becomes a 1-to-0 fade-out. These
			// changes are made on the component itself and persist after the action.
			_curves.AnimateScaleX = true;
			_curves.AnimateScaleY = true;
			_curves.AnimatePositionY = false;
			AnimationCurve animationCurve = new AnimationCurve();
			Keyframe[] keys = _curves.ColorA.keys;
			foreach (Keyframe keyframe in keys)
			{
				Keyframe invertedKey = keyframe;
				invertedKey.value = 1f - invertedKey.value;
				animationCurve.AddKey(invertedKey);
			}
			_curves.ColorA = animationCurve;
			_curves.OnFinish += OnFinished;
			_curves.Play();
		}

		private void OnFinished()
		{
			_curves.OnFinish -= OnFinished;
			Finish();
		}
	}

	/// <summary>
	/// Flashes the bar and the portrait together while the XP label fades out. Only the end of the
	/// bar's flash calls Done, which also hides the label.
	/// </summary>
	public class Action_AnimateXpComplete : CraftingDialog.Action_Updatable
	{
		private HeroXpPortrait _portrait;

		private TintColorFlash _flashProgress = new TintColorFlash();

		private TintColorFlash _flashPortrait = new TintColorFlash();

		public Action_AnimateXpComplete(App app, HeroXpPortrait portrait)
			: base(app)
		{
			_portrait = portrait;
		}

		public override void Start()
		{
			base.Start();
			_flashProgress.OnFinish += OnFinished;
			_flashProgress.Start(_app, _portrait.xpProgressBar.gameObject);
			_flashPortrait.Start(_app, _portrait.portrait.portrait.gameObject);
		}

		protected override void OnUpdate()
		{
			_flashProgress.Update();
			_flashPortrait.Update();
			Color labelColor = Color.white;
			// Alpha falls linearly from 1 to 0 over 0.5 of _time and then stays at 0, e.g. _time
			// 0.25 gives alpha 0.5.
			float alpha = 1f - _time / 0.5f;
			if (alpha < 0f)
			{
				alpha = 0f;
			}
			labelColor.a = alpha;
			_portrait.xpLabel.SetColor(labelColor);
		}

		private void OnFinished()
		{
			UnityUtils.SetVisible(_portrait.xpLabel.gameObject, false);
			_flashProgress.OnFinish -= OnFinished;
			Done();
		}
	}

	public class Action_AnimateDeath : GameAction
	{
		private HeroXpPortrait _portrait;

		private UIAnimationCurves _deathAppear;

		public Action_AnimateDeath(HeroXpPortrait portrait)
		{
			_portrait = portrait;
		}

		/// <summary>
		/// The overlay and the dead symbol animate at the same time, but only the dead symbol's
		/// curve ends the action.
		/// </summary>
		public override void Start()
		{
			base.Start();
			UnityUtils.SetVisible(_portrait.darkOvelay, true);
			UIAnimationCurves overlayCurves = _portrait.darkOvelay.GetComponent<UIAnimationCurves>();
			overlayCurves.CollectElements();
			overlayCurves.Play();
			UnityUtils.SetVisible(_portrait.deadSymbol, true);
			_deathAppear = _portrait.deadSymbol.GetComponent<UIAnimationCurves>();
			_deathAppear.OnFinish += OnFinished;
			_deathAppear.CollectElements();
			_deathAppear.Play();
		}

		private void OnFinished()
		{
			_deathAppear.OnFinish -= OnFinished;
			Finish();
		}
	}

	public class Action_AnimateTrainingAvailable : GameAction
	{
		private HeroXpPortrait _portrait;

		private HeroBattleResult _result;

		private UIAnimationCurves _masterCurve;

		private UIAnimationCurves _rightLevelMove;

		public Action_AnimateTrainingAvailable(HeroXpPortrait portrait, HeroBattleResult result)
		{
			_portrait = portrait;
			_result = result;
		}

		/// <summary>
		/// This action runs in two phases. First the right plate plays its curves without alpha.
		/// Then OnFinishLevelMove relabels both plates, snaps the right plate back to its origin
		/// and replays it as an alpha-only fade. The left plate, message and overlay appear at the
		/// same time, and the message curve alone ends the action.
		/// </summary>
		public override void Start()
		{
			base.Start();
			_rightLevelMove = _portrait.rightLevelPlate.GetComponent<UIAnimationCurves>();
			_rightLevelMove.AnimateColorA = false;
			_rightLevelMove.OnFinish += OnFinishLevelMove;
			_rightLevelMove.Play();
		}

		private void OnFinishLevelMove()
		{
			UnityUtils.SetVisible(_portrait.xpLabel.gameObject, false);
			_portrait.rightLevelText.Text = (_result.oldLevel + 1f).ToString();
			_portrait.leftLevelText.Text = _result.oldLevel.ToString();
			// Resetting the position undoes the first phase's movement; X movement is then
			// switched off so the replay only fades.
			_portrait.rightLevelPlate.transform.localPosition = Vector3.zero;
			_rightLevelMove.OnFinish -= OnFinishLevelMove;
			_rightLevelMove.AnimatePositionX = false;
			_rightLevelMove.AnimateColorA = true;
			_rightLevelMove.CollectElements();
			_rightLevelMove.Play();
			UnityUtils.SetVisible(_portrait.leftLevelPlate, true);
			UIAnimationCurves curves = _portrait.leftLevelPlate.GetComponentInChildren<UIAnimationCurves>();
			curves.CollectElements();
			curves.Play();
			UnityUtils.SetVisible(_portrait.messageText.gameObject, true);
			_portrait.messageText.Text = Strings.GetString("IDS_NEED_TRAINING_LABEL");
			_masterCurve = _portrait.messageText.GetComponent<UIAnimationCurves>();
			_masterCurve.CollectElements();
			_masterCurve.Play();
			UnityUtils.SetVisible(_portrait.darkOvelay, true);
			curves = _portrait.darkOvelay.GetComponent<UIAnimationCurves>();
			curves.CollectElements();
			curves.Play();
			_masterCurve.OnFinish += OnFinished;
		}

		private void OnFinished()
		{
			_masterCurve.OnFinish -= OnFinished;
			Finish();
		}
	}
}
