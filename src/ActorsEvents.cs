/*
 * Holds the delegate fields that actor code subscribes to and invokes, plus a dictionary of
 * property-change callbacks that receive the actor, the old value and the new value. The
 * constructor and Shutdown both set all 40 property keys to null, so lookups on any of those keys
 * find an entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ActorsEvents
{
    public Action<Actor, Actor> OnActorInjured;
	public Action<Actor> OnActorInjuredByAbility;
    public Action<Actor> OnActorKilled;
    public Action<Actor> OnActorTurnToEvil;
    public Action<Actor> OnActorTurnBack;
	public Action<Actor> OnActorChangedHp;
    public Action<Actor> OnActorAutoAtack;
    public Action<Actor, Actor> OnActorTargetUnreachable;
    public Action<Actor> OnTimeToCast;
    public Action<Actor, Actor> OnAttackStarted;
    public Action<Actor> OnAttackFinished;
    public Action<Actor, ActorStunProfile> OnStunFinished;
    public Action<Actor, ActorAbilityProfile> OnApplyAbility;
    public Action<Actor, Actor, ActorHitProfile, Vector3> OnActorHitByProjectile;
    public Action<Actor> OnActorDied;
    public Action<Actor, ActorAbilityProfile, Vector3> OnAbilityDrop;
    public Action<Actor, ActorAbilityProfile> OnAbilityReleased;
    public Action<Actor> OnMoveFinished;
    public Action OnAllMonstersKill;
    public Action OnAllHeroesKill;
    public Action<Actor> OnActorStarted;
    public Action OnUpdate;
    public Action OnUpdate300Ms;
    public Action OnUpdate100Ms;
    /// <summary>
    /// ActorConfMgr fires an entry only when its key exists and the value changed.
    /// </summary>
    public Dictionary<ActorProperty, Action<Actor, float, float>> OnActorPropertyChange;

    public ActorsEvents()
    {
		OnActorPropertyChange = new Dictionary<ActorProperty, Action<Actor, float, float>>();
        // Creating the keys up front lets callers use += on an entry without a
        // KeyNotFoundException; the indexer reads the null and stores the new delegate.
        int properties_size = 40;
        for(int i = 0; i < properties_size; i++) 
        { 
			OnActorPropertyChange[(ActorProperty)i] = null;
   		}
    }

    /// <summary>
    /// Drops every subscriber, including the property-change ones, but keeps the dictionary keys so
    /// later subscriptions still work.
    /// </summary>
    public void Shutdown()
    {
        OnActorInjured = null;
		OnActorInjuredByAbility= null;
        OnActorKilled = null;
        OnActorTurnToEvil = null;
        OnActorTurnBack = null;
		OnActorChangedHp = null;
        OnActorAutoAtack = null;
        OnActorTargetUnreachable = null;
        OnAttackStarted = null;
        OnAttackFinished = null;
        OnStunFinished = null;
        OnApplyAbility = null;
        OnActorDied = null;
        OnAbilityDrop = null;
        OnAbilityReleased = null;
        OnMoveFinished = null;
     	OnAllMonstersKill = null;
        OnAllHeroesKill = null;
        OnActorStarted = null;
        OnActorHitByProjectile = null;
        OnUpdate = null;
        OnUpdate300Ms = null;
        OnUpdate100Ms = null;
        OnTimeToCast = null;

       	int properties_size = 40;
        for(int i = 0; i < properties_size; i++) 
        { 
			OnActorPropertyChange[(ActorProperty)i] = null;
   		}
   	}
}
