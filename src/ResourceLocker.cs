using UnityEngine;

/// <summary>
/// Added to the app object while the UI context loads its screens, to hold their resources.
/// </summary>
public class ResourceLocker : MonoBehaviour
{
}
