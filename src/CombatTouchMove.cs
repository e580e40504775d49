using System;
using UnityEngine;

/// <summary>
/// A drag on the battlefield that starts on a hero: sends the hero to the point or the actor where
/// the finger lifts, drawing the selection line meanwhile. sourceActor is null when the drag did
/// not start on an actor.
/// </summary>
public class CombatTouchMove
{
	public event Action<CombatTouchMove> OnFinish;

	public Actor sourceActor { get; private set; }

	private CombatInputResolver _inputResolver;
	private ActorsResolver _actorsResolver;
	private TouchMove _touchMove;
	private GameObject _line;

	/// <summary>
	/// The drag's source is the hero under the point where the finger went down; without one the
	/// drag is left alone.
	/// </summary>
	public CombatTouchMove(CombatInputResolver inputResolver, ActorsResolver actorsResolver, TouchMove touchMove)
	{
		_inputResolver = inputResolver;
		_actorsResolver = actorsResolver;
		_touchMove = touchMove;

		var actors = CombatInputResolver.CollectActorsOnCameraRay(_actorsResolver.ctx, _touchMove.Position);
		sourceActor = _inputResolver.IdentifyProperActorForMove(actors, null);
		if (null == sourceActor)
		{
			return;
		}

		_line = GameObjectCache.Instantiate(_inputResolver.lineObjectPrefab);
		UpdateLine();

		_touchMove.OnUpdate += Handle_Update;
		_touchMove.OnRelease += Handle_Release;
	}

	/// <summary>
	/// Drops the drag without an order; OnFinish is still raised.
	/// </summary>
	public void Abort()
	{
		End();
	}

	private void Handle_Update(AppInput input)
	{
		UpdateLine();
	}

	/// <summary>
	/// Where the finger lifts, an actor the source may target is attacked (or healed); anywhere
	/// else the source walks to the ground point.
	/// </summary>
	private void Handle_Release(AppInput input)
	{
		var actors = CombatInputResolver.CollectActorsOnCameraRay(_actorsResolver.ctx, _touchMove.Position);
		Actor target = _inputResolver.IdentifyProperActorForMove(actors, sourceActor);
		if (null != target)
		{
			_inputResolver.SendToAttack(sourceActor, target);
		}
		else
		{
			_inputResolver.SendToPoint(sourceActor, CombatInputResolver.Screen2Ground3D(_touchMove.Position));
		}

		End();
	}

	/// <summary>
	/// Stretches the line from the source to the ground point under the finger.
	/// </summary>
	private void UpdateLine()
	{
		Vector3 from = sourceActor.GetView().position;
		Vector3 to = CombatInputResolver.Screen2Ground3D(_touchMove.Position);
		_line.transform.position = from;
		LineRenderer lineRenderer = _line.GetComponentInChildren<LineRenderer>();
		if (null != lineRenderer)
		{
			lineRenderer.SetVertexCount(2);
			lineRenderer.SetPosition(0, from);
			lineRenderer.SetPosition(1, to);
		}
	}

	private void End()
	{
		_touchMove.OnUpdate -= Handle_Update;
		_touchMove.OnRelease -= Handle_Release;

		if (null != _line)
		{
			GameObjectCache.Destroy(_inputResolver.lineObjectPrefab, _line);
			_line = null;
		}

		LangUtils.InvokeEvent(OnFinish, this);
	}
}
