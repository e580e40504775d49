using UnityEngine;

/// <summary>
/// Development log drawn over the screen; the app removes it at startup.
/// </summary>
public class OnScreenLog : MonoBehaviour
{
}
