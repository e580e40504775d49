using UnityEngine;

/// <summary>
/// Development frame rate counter; the app removes it at startup.
/// </summary>
public class FpsCounter : MonoBehaviour
{
}
