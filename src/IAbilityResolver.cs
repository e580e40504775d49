/*
 * Declares what combat code can call on the ability resolver without depending on its class:
 * adding, removing and applying abilities, effects such as stuns, knock backs and dots, starting
 * actions, and handling the ability buttons' release, drag and drop.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the combat code may ask of the ability resolver: adding and applying abilities, starting
/// effects and actions, and the ability buttons.
/// </summary>
public interface IAbilityResolver
{
	ActorAbilityProfile CustomAbilityByRefId(Actor actor, string refId);

	/// <summary>
	/// C# takes a default argument from the type the call is made through, so a call through this
	/// interface that omits forCustomBehavior passes false, whatever default the implementing class
	/// declares.
	/// </summary>
	void AddAbility(ActorAbilityProfile ability, Actor actor, bool forCustomBehavior = false);

	void RemoveAbility(ActorAbilityProfile ability, Actor actor, bool forCustomBehavior = false, bool destroy = false);

	void ApplyAbility(ActorAbilityProfile ability, Actor actor);

	void ApplyAbility(ActorAbilityProfile ability, Actor actor, int callNumber);

	void StartAbility(Actor actor, ActorAbilityProfile abilityProfile);

	void CheckChangedTarget(Actor actor, ActorApproachProfile approachProfile);

	void TurnToBack(Actor target);

	void RemoveActorsInfluences(Actor actor);

	void IconsVisible(Actor actor, bool flag);

	bool TryAutoCastAbilities(Actor actor);

	void AddAOE(Actor owner, ActionWait<AOEStartParams> aoe);

	void Shake(ActorShakeProfile shake);

	void TryAddSatelite(Actor target, List<IInfluenceSatelite> satelites);

	void Dot(Actor actor, Actor target, ActorDotProfile dot, bool passive);

	void KnockBack(Vector2 center, Actor actor, Actor target, ActorKnockBackProfile knockBack);

	ActorFX StartStunEffect(Actor actor, ActorStunProfile profile);

	void RemoveAllTimeSatelites<T>(Actor actor, ActorAbilityProfile parent);

	void StartAction(GameAction action);

	/// <summary>
	/// The action's parameter type fixes the type of param at compile time, so an action can't be
	/// started with a mismatched parameter.
	/// </summary>
	void StartAction<T>(ActionWait<T> action, T param);

	void Handle_AbilityBtnReleased(AbilityButton ui);

	void Handle_AbilityBtnDrop(AbilityButton ui, Vector3 position);

	void Handle_AbilityBtnDragStarted(AbilityButton ui);
}
