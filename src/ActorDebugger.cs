using UnityEngine;

/// <summary>
/// Shows an actor's parts on its model, for looking at them while debugging.
/// </summary>
public class ActorDebugger : MonoBehaviour
{
	public Actor.State state;
	public Actor.View view;
	public Actor.Autopilot autopilot;
}
