/*
 * Keeps one hero's grid state and owns its HeroesGridCell. The constructor builds and wires the
 * cell. UpdateState recomputes the flags from the core context and then redraws the cell.
 * UpdateTimeDependenceState is meant to be polled: it advances the training calculator and re-runs
 * UpdateState only when the calculator's state changes.
 */
using System;
using UnityEngine;

public class HeroesGridItem
{
	public struct Profile
	{
		public CoreContext ctx;
		public ClassHeroRef heroRef;
		public UIScrollList grid;
		public Transform parent;
		public IShopConfigProvider shopConfigProvider;
		public HeroShopItem heroShopItem;
	}

	[Flags]
	public enum State
	{
		OWNED_BY_PLAYER = 1,
		ASSIGNED_TO_PARTY = 2,
		TRAINING_FLOW_IN_PROGRESS = 4,
		HAS_UNSPENT_SKILLS = 8,
	}

	public enum TrainingState
	{
		TRAIN_PENDING = 0,
		TRAIN_IN_PROGRESS = 1,
		TRAIN_UNAVAILABLE = 2,
		TRAIN_COMPLETE = 3,
	}

	public CoreContext ctx;
	public ClassHeroRef heroRef;
	public Hero hero;
	public TrainingState trainingState;
	public HeroTrainingState trainingStateCalculator;
	public float shopIndex;
	public HeroesGridCell gui;
	public int columnIndexInScrollist;
	public string portrait;
	public HeroShopItem heroShopItem;
	/// <summary>
	/// Ownership, party, training and skill flags that HeroesGridCell.UpdateOwnStatus reads to
	/// choose what to display.
	/// </summary>
	public FlagsWrapper<State> state = new FlagsWrapper<State>();

	public HeroesGridItem(Profile pfl) {
		ctx = pfl.ctx;
		heroRef = pfl.heroRef;
		heroShopItem = pfl.heroShopItem;
		if (heroRef != null) {
			hero = Hero.GetHeroById(pfl.ctx, pfl.heroRef.id);
			// The sort index comes from the "heroes" shop group entry named after the hero id plus
			// "_ref"; its order is truncated to int.
			double? order = pfl.shopConfigProvider.shopConfig.FindGroup("heroes").FindReference(heroRef.id + "_ref").order;
			shopIndex = (int)order.Value;
			portrait = heroRef.texturePortrait;
		} else {
			portrait = "Empty";
		}
		// The call order matters: Initilize supplies the UI context for prices, SetHero creates
		// the portrait, and SetScrollList needs that portrait.
		gui = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "HeroesGridCell").GetComponent<HeroesGridCell>();
		gui.Initilize(ctx.app.uiCtx);
		gui.gameObject.layer = UIContext.UI_LAYER_ID;
		gui.transform.parent = pfl.parent;
		gui.SetHero(this);
		gui.SetScrollList(pfl.grid);
	}

	public void UpdateState() {
		hero = Hero.GetHeroById(ctx, heroRef.id);
		// The training calculator is created once, on the first update that finds the hero, and
		// reused afterwards.
		if (hero != null && trainingStateCalculator == null) {
			trainingStateCalculator = new HeroTrainingState(hero, ctx.app);
		}
		state.Set(State.OWNED_BY_PLAYER, hero != null && ctx.heroes.Contains(hero));
		state.Set(State.ASSIGNED_TO_PARTY, hero != null && ctx.heroesInParty.Contains(hero));
		state.Set(State.TRAINING_FLOW_IN_PROGRESS, false);
		state.Set(State.HAS_UNSPENT_SKILLS, hero != null && new SkillsTreeCalculator(hero).GetCurAvailablePoints(ctx) > 0);
		// The training flag is set only when a calculator exists and its state is not UNDEFINED.
		// The switch then maps that state to a TrainingState, and any unmapped state throws.
		state.Set(State.TRAINING_FLOW_IN_PROGRESS, trainingStateCalculator != null && trainingStateCalculator.GetState() != HeroTrainingState.State.UNDEFINED);
		if (state.Has(State.TRAINING_FLOW_IN_PROGRESS)) {
			switch (trainingStateCalculator.GetState()) {
			case HeroTrainingState.State.NEED_TRAINING:
				trainingState = TrainingState.TRAIN_PENDING;
				break;
			case HeroTrainingState.State.TRAINING:
				trainingState = TrainingState.TRAIN_IN_PROGRESS;
				break;
			case HeroTrainingState.State.TRAINING_COMPLETE:
				trainingState = TrainingState.TRAIN_COMPLETE;
				break;
			case HeroTrainingState.State.UNAVAILABLE:
				trainingState = TrainingState.TRAIN_UNAVAILABLE;
				break;
			default:
				throw new Exception("Handling of " + trainingStateCalculator.GetState() + " is not yet implemented in HeroesGridItem screen.");
			}
			if (trainingState == TrainingState.TRAIN_IN_PROGRESS || trainingState == TrainingState.TRAIN_UNAVAILABLE) {
				UpdateTimeDependenceState();
			}
		}
		// Redraws the cell after every flag update.
		gui.UpdateOwnStatus();
	}

	/// <summary>
	/// Advances the calculator only during in-progress or unavailable training. A state change runs
	/// a full UpdateState and redraw; otherwise only the timer text is refreshed, and only while
	/// training is in progress.
	/// </summary>
	public void UpdateTimeDependenceState() {
		if (state.Has(State.TRAINING_FLOW_IN_PROGRESS)) {
			if (trainingState == TrainingState.TRAIN_IN_PROGRESS || trainingState == TrainingState.TRAIN_UNAVAILABLE) {
				HeroTrainingState.State before = trainingStateCalculator.GetState();
				trainingStateCalculator.Update();
				HeroTrainingState.State after = trainingStateCalculator.GetState();
				if (before != after) {
					UpdateState();
				}
				if (trainingState == TrainingState.TRAIN_IN_PROGRESS) {
					gui.UpdateTrainingTimer();
				}
			}
		}
	}
}
