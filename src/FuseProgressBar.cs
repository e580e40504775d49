/*
 * Shows a runic item's level progress during fusing. A preliminary bar previews pending xp, and a
 * main bar animates when the xp is applied. SetItem stores a new RunicItem built from the
 * argument. AddXp and RemoveXp change the pending _additionalXp and return the upgrade result it
 * would give. ApplyXp queues the level-up animations, and Reset drops pending xp. Every animation
 * is a GameAction started through StartAction and kept in _actions until it finishes, so Shutdown
 * can terminate the ones still running.
 */
using System;
using System.Collections.Generic;

using Zenmetor.Localization;
using UnityEngine;

using Object = UnityEngine.Object;

public class FuseProgressBar : MonoBehaviour
{
	public UIProgressBar preliminaryProgressBar;
	public UIProgressBar mainProgressBar;
	public SlicedSprite background;

	public event Action OnAnimationFinished;

	public UIAnimationCurves lvlTextAnimation;


	public SpriteText levelLabel;
	public SpriteText levelLabel2;

	private CoreContext _coreContext;
	private RunicItem _runicItem;
	private int _additionalXp;
	private List<GameAction> _actions = new List<GameAction>();

	public event Action OnItemStatsUpdated;
	public RunicItem runicItem { get { return _runicItem; } }
	public int additionalXp { get { return _additionalXp; } }

	private void Awake()
	{
		lvlTextAnimation.CollectElements();
	}

	public void SetItem(RunicItem runicItem, CoreContext coreContext)
	{
		_runicItem = new RunicItem(runicItem);
		_coreContext = coreContext;

		var fakeRunic = new RunicItem(_runicItem);
		fakeRunic.ApplyUpgradeResult(fakeRunic.GetUpgradeResult(_coreContext, _additionalXp), _coreContext);

		// Shows the current level on both sides without animation.
		StartAction(new UpdateTextAction(this, (int)_runicItem.upgrade, (int)_runicItem.upgrade, false));

		Reset();
	}

	public void Reset()
	{
		_additionalXp = 0;

		var currentXp = (int)_runicItem.deltaXp;
		var nextUpgradeMaxXp = _runicItem.GetNextUpgradeDeltaXp();

		// Fill is the fraction of the current level's xp: 30 of 120 gives 0.25 on both bars.
		preliminaryProgressBar.Value = currentXp/(float)nextUpgradeMaxXp;
		mainProgressBar.Value = currentXp/(float)nextUpgradeMaxXp;
	}

	/// <summary>
	/// Pending xp accumulates across calls. For example, deltaXp 30 plus 100 pending against 120
	/// gives 1.083, which ProgressAnimationAction clamps to a full bar.
	/// </summary>
	public RunicItem.UpgradeResult AddXp(int xp)
	{
		_additionalXp += xp;

		var newXp = (int)_runicItem.deltaXp + _additionalXp;
		var nextUpgradeMaxXp = _runicItem.GetNextUpgradeDeltaXp();

		var runic = new RunicItem(_runicItem);
		var upgradeResult = runic.GetUpgradeResult(_coreContext, _additionalXp);

		runic.ApplyUpgradeResult(upgradeResult, _coreContext);
		// The label compares the stored level with the level the pending xp would reach, animated
		// when it rises.
		StartAction(new UpdateTextAction(this, (int)_runicItem.upgrade, (int)runic.upgrade, true));

		List<GameAction> actions = new List<GameAction>();
		actions.Add(new ProgressAnimationAction(preliminaryProgressBar, newXp / (float)nextUpgradeMaxXp));
		actions.Add(new FlashAnimationAction(preliminaryProgressBar));
		actions.Add(new ActionCall(() => LangUtils.InvokeEvent(OnAnimationFinished)));
		
		var actionSeq = new ActionSequence(actions);
		StartAction(actionSeq);

		return upgradeResult;
	}

	/// <summary>
	/// Unlike AddXp, the preliminary bar is set directly without animation and no finish event is
	/// raised.
	/// </summary>
	public RunicItem.UpgradeResult RemoveXp(int xp)
	{
		_additionalXp -= xp;



		var newXp = (int)_runicItem.deltaXp + _additionalXp;
		var nextUpgradeMaxXp = _runicItem.GetNextUpgradeDeltaXp();

		preliminaryProgressBar.Value = newXp / (float)nextUpgradeMaxXp;

		var runic = new RunicItem(_runicItem);
		var upgradeResult = runic.GetUpgradeResult(_coreContext, _additionalXp);

		runic.ApplyUpgradeResult(upgradeResult, _coreContext);
		StartAction(new UpdateTextAction(this, (int)_runicItem.upgrade, (int)runic.upgrade, false));

		return upgradeResult;
	}

	/// <summary>
	/// Builds one sequence for all pending xp. Each level gained fills the main bar, raises
	/// OnItemStatsUpdated, updates the text and flashes. Any leftover then animates a partial fill,
	/// and OnAnimationFinished closes the sequence.
	/// </summary>
	public void ApplyXp()
	{
		var actions = new List<GameAction>();
		var upgradeResult = _runicItem.GetUpgradeResult(_coreContext, _additionalXp);
		var fakeRunic = new RunicItem(_runicItem);

		var restAdditionalExp = _additionalXp;

		// Each pass advances the separate fakeRunic by that level's full delta xp and subtracts
		// the same amount from restAdditionalExp, until the target upgrade is reached.
		while (upgradeResult.upgrade > (int)fakeRunic.upgrade)
		{
			
			var needExp = fakeRunic.GetNextUpgradeDeltaXp();

			fakeRunic.ApplyUpgradeResult(fakeRunic.GetUpgradeResult(_coreContext, needExp), _coreContext);
			restAdditionalExp -= needExp;
			actions.Add(new ActionCall(() => preliminaryProgressBar.Value = 1));
			actions.Add(new ProgressAnimationAction(mainProgressBar, 0, 1));
			actions.Add(new ActionCall(() => LangUtils.InvokeEvent(OnItemStatsUpdated)));
			// Each step's text runs from the level just reached to the final target level.
			actions.Add(new UpdateTextAction(this, (int)fakeRunic.upgrade, upgradeResult.upgrade, true));
			actions.Add(new FlashAnimationAction(mainProgressBar));
		}

		// The leftover is drawn as fractions of the reached level's delta, from its deltaXp to
		// deltaXp plus the rest.
		if (restAdditionalExp > 0)
		{
			var currentXp = (int)fakeRunic.deltaXp;
			var newDeltaXp = (int)fakeRunic.deltaXp + restAdditionalExp;
			var fullUpgradeXp = fakeRunic.GetNextUpgradeDeltaXp();

			actions.Add(new ActionCall(() => preliminaryProgressBar.Value = newDeltaXp / (float)fullUpgradeXp));
			actions.Add(new ProgressAnimationAction(mainProgressBar, currentXp / (float)fullUpgradeXp, newDeltaXp / (float)fullUpgradeXp));
			actions.Add(new FlashAnimationAction(mainProgressBar));

		}

		actions.Add(new ActionCall(() => LangUtils.InvokeEvent(OnAnimationFinished)));

		var actionSeq = new ActionSequence(actions);
		StartAction(actionSeq);
	}

	/// <summary>
	/// Subscribes before Start, so an action that finishes inside Start is still removed from
	/// _actions.
	/// </summary>
	private void StartAction(GameAction action)
	{
		action.OnFinish += Handle_ActionOnFinish;
		_actions.Add(action);

		action.Start();
	}

	private void Handle_ActionOnFinish(GameAction action)
	{
		action.OnFinish -= Handle_ActionOnFinish;
		_actions.Remove(action);
	}

	public void Shutdown()
	{
		// Iterates a snapshot so _actions can change during Terminate. Only actions in the Started
		// state are terminated, and the list is cleared either way.
		var actionsSnapshot = new List<GameAction>(_actions);

		actionsSnapshot.ForEach(action =>
		                   	{
		                   		if (action.actionState == ActionState.Started)
		                   		{
		                   			action.OnFinish -= Handle_ActionOnFinish;
		                   			action.Terminate();
		                   		}
		                   	});

		_actions.Clear();
	}

	public class UpdateTextAction : GameAction
	{
		private FuseProgressBar _progressBar;
		private int _currentLvl;
		private int _newLvl;

		private bool _allowAnimation;

		private UIAnimationCurves _animation;

		public UpdateTextAction(FuseProgressBar progressBar, int currentLvl, int newLvl, bool allowAnimation)
		{
			_progressBar = progressBar;
			_currentLvl = currentLvl;
			_newLvl = newLvl;
			_allowAnimation = allowAnimation;
			
			_animation = progressBar.lvlTextAnimation;
		}

		public override void Start()
		{
			base.Start();
			
			string newLvlColor = "RGBA(1,1,1,1)";
			
			// The new level is drawn green only when it is higher than the current one, otherwise
			// white.
			if (_newLvl > _currentLvl)
			{
				newLvlColor = "RGBA(0,1,0,1)";
			}
			
			var cache = Reference.cache;

			// The maximum shown is the upgrade needed for evolution at the item's current rarity.
			var maxUpgrade = cache.rarityRefs[(int)_progressBar.runicItem.rarity].runicItemUpgradeForEvolution;
			var text = Strings.GetStringFormat("IDS_ITEM_LEVEL_ON_FUSE_PROGRESS_BAR", _currentLvl, newLvlColor, _newLvl, maxUpgrade);
			
			_progressBar.levelLabel.Text = text;
			_progressBar.levelLabel2.Text = _progressBar.levelLabel.Text;

			// lastLevelValue is static, shared by all instances. The animation plays only when the
			// new level exceeds the last one shown: from 3, a result of 4 animates, and a second 4
			// does not.
			var animationNeed = _newLvl > lastLevelValue && _allowAnimation;
			lastLevelValue = _newLvl;


			if (animationNeed)
			{
				_animation.SetRelativeTime(0);
				_animation.Play();
				_animation.OnFinish += Finish;
			}
			else
			{
				Finish();
			}
		}

		static int lastLevelValue = 0;

		protected override void Release()
		{
			base.Release();
			// Rewinds the level text animation when the action ends.
			_animation.SetRelativeTime(0);
		}
	}

	public class ProgressAnimationAction : GameAction
	{
		/// <summary>
		/// Bar units per second: from empty, a full bar takes about 1.67 seconds at 0.6.
		/// </summary>
		public static float animationSpeed = 0.6f;

		private UIProgressBar _progressBar;
		private float _startValue;
		private float _finishValue;
		private float _newValue;

		public ProgressAnimationAction(UIProgressBar animator, float startValue, float finishValue)
		{
			_progressBar = animator;
			_startValue = startValue;
			_finishValue = finishValue;
		}

		public ProgressAnimationAction(UIProgressBar animator, float finishValue)
		{
			_progressBar = animator;
			_startValue = animator.Value;
			_finishValue = finishValue;
		}

		public override void Start()
		{
			base.Start();

			_progressBar.Value = _startValue;

			// The target is clamped to 1, so values above a full bar stop at full.
			_newValue = Mathf.Min(_finishValue, 1);

			UnityApplication.Instance().OnUpdate += Update;
		}

		private void Update()
		{
			// If the bar already starts at or above the target, the first update finishes the
			// action.
			if (_progressBar.Value < _newValue)
			{
				_progressBar.Value += Time.deltaTime*animationSpeed;

				if (_progressBar.Value >= _newValue)
				{
					Finish();
				}
			}
			else
			{
				Finish();
			}
		}

		protected override void Release()
		{
			UnityApplication.Instance().OnUpdate -= Update;
		}
	}

	/// <summary>
	/// Subscribes to the update loop in the constructor, not Start. _flashTimeLeft stays 0 until
	/// Start, so updates before then do nothing.
	/// </summary>
	public class FlashAnimationAction : GameAction
	{
		private static float flashTime = 1.15f;
		private static float maxSaturation = 0.5f;

		private float _flashTimeLeft;
		private UIProgressBar _animator;

		public FlashAnimationAction(UIProgressBar animator)
		{
			_animator = animator;
			UnityApplication.Instance().OnUpdate += Update;
		}

		public override void Start()
		{
			base.Start();
			_flashTimeLeft = flashTime;
		}

		private void Update()
		{
			if (_flashTimeLeft > 0)
			{
				_flashTimeLeft -= Time.deltaTime;

				// The tint rises along a sine from 0 to 0.5 at the midpoint and back: with 0.575 s
				// left of 1.15, sin(π/2)×0.5 gives 0.5.
				var colorPoint = Mathf.Sin(_flashTimeLeft/flashTime*Mathf.PI)*maxSaturation;

				var flashColor = new Color(colorPoint, colorPoint, colorPoint, 0);

				_animator.renderer.material.SetColor("_TintColor", flashColor);

				if (_flashTimeLeft < 0)
				{
					// After the flash, the tint is reset to ButtonProcessor.usualColour.
					_animator.renderer.material.SetColor("_TintColor", ButtonProcessor.usualColour);
					Finish();
				}
			}
		}

		protected override void Release()
		{
			UnityApplication.Instance().OnUpdate -= Update;
		}
	}
}
