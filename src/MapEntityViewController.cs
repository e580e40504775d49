using UnityEngine;

/// <summary>
/// The animated view of a map entity's token: appear and disappear ("despawn") animations, the
/// idle state that shows its highlight ("idle", "cidle", "saidle", "aidle", ...) and its icon.
/// OnAnimFinished gets the name of each animation that ends.
/// </summary>
public class MapEntityViewController : MonoBehaviour
{
    public event System.Action<string> OnAnimFinished;

    public void Appear()
    {
        throw new System.NotImplementedException();
    }

    public void Disappear()
    {
        throw new System.NotImplementedException();
    }

    public void SwitchState(string stateName)
    {
        throw new System.NotImplementedException();
    }

    public void SetIconParameter(string iconParameter)
    {
        throw new System.NotImplementedException();
    }
}
