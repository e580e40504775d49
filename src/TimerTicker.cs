using UnityEngine;

/// <summary>
/// The countdown shown over a map entity while its timer runs.
/// </summary>
public class TimerTicker : MonoBehaviour
{
    public void Init(string timerId)
    {
        throw new System.NotImplementedException();
    }
}
