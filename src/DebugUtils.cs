using UnityEngine;

/// <summary>
/// Debug output helpers.
/// </summary>
public static class DebugUtils
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }
}
