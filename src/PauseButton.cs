using UnityEngine;

/// <summary>
/// Pause button of the combat screen.
/// </summary>
public class PauseButton : MonoBehaviour
{
    public void Initialize(App app)
    {
        throw new System.NotImplementedException();
    }
}
