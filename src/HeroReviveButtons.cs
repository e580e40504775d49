using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The combat panel's buttons that revive the fallen heroes, one per hero: the ButtonProcessors
/// under this object, in the order of the heroes' slots. A hero's button is active while the hero
/// lies fallen; its tap offers the revive, and a revive paid for brings the hero back.
/// </summary>
public class HeroReviveButtons : MonoBehaviour
{
	private App _app;
	private ButtonProcessor[] _buttons = new ButtonProcessor[0];
	private Action[] _handlers = new Action[0];
	private Hero[] _fallenHeroes = new Hero[0];
	private List<Actor> _revivedActors = new List<Actor>();

	/// <summary>
	/// Binds the buttons to the app's current dungeon; all of them start inactive.
	/// </summary>
	public void Initialize(App app)
	{
		_app = app;

		// The combat panel comes back from the cache for the next dungeon: the old bindings go.
		for (int i = 0; i < _buttons.Length; i++)
		{
			_buttons[i].OnButtonPressed -= _handlers[i];
		}

		_buttons = GetComponentsInChildren<ButtonProcessor>(true);
		_handlers = new Action[_buttons.Length];
		_fallenHeroes = new Hero[_buttons.Length];
		_revivedActors.Clear();
		for (int i = 0; i < _buttons.Length; i++)
		{
			int index = i;
			_handlers[i] = () => Handle_ButtonPressed(index);
			_buttons[i].OnButtonPressed += _handlers[i];
		}

		DeactivateAll();

		ActorsResolver resolver = _app.dungeonCtx.processes.Get<ActorsResolver>();
		resolver.events.OnActorKilled += Handle_ActorKilled;
		resolver.events.OnActorStarted += Handle_ActorStarted;
	}

	public void SetVisibleAll(bool val)
	{
		UnityUtils.SetVisible(gameObject, val);
	}

	/// <summary>
	/// No hero counts as fallen any more; every button is inactive.
	/// </summary>
	public void DeactivateAll()
	{
		for (int i = 0; i < _buttons.Length; i++)
		{
			_fallenHeroes[i] = null;
			_buttons[i].SetDisabled();
		}
	}

	/// <summary>
	/// A fallen hero of the party activates the button of its slot.
	/// </summary>
	private void Handle_ActorKilled(Actor actor)
	{
		if (Team.HEROES != actor.GetState().originTeam)
		{
			return;
		}

		Hero hero = _app.dungeonCtx.processes.Get<ActorsResolver>().GetHeroBindedToActor(actor);
		int index = actor.GetState().slot - 1;
		if (null != hero && 0 <= index && index < _buttons.Length)
		{
			_fallenHeroes[index] = hero;
			_buttons[index].SetEnabled();
		}
	}

	private void Handle_ButtonPressed(int index)
	{
		Hero hero = _fallenHeroes[index];
		if (null != hero)
		{
			HeroReviveDialog.ShowDialog(_app, hero, null, (price, currency) => Revive(index, hero));
		}
	}

	/// <summary>
	/// Brings the hero back; once its view has started it comes up with its resurrection stun.
	/// </summary>
	private void Revive(int index, Hero hero)
	{
		_fallenHeroes[index] = null;
		_buttons[index].SetDisabled();

		Actor actor = _app.dungeonCtx.processes.Get<ActorsSpawner>().ResurrectHero(hero);
		if (null != actor)
		{
			_revivedActors.Add(actor);
		}
	}

	private void Handle_ActorStarted(Actor actor)
	{
		if (_revivedActors.Remove(actor))
		{
			actor.GetAutopilot().Stun(actor.GetState().stunProfile);
		}
	}
}
