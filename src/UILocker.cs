using UnityEngine;

/// <summary>
/// Full-screen blocker under the UI camera: while locked it takes every touch so nothing under it
/// can be pressed.
/// </summary>
public class UILocker : MonoBehaviour
{
    public void LockUI()
    {
        UnityUtils.SetVisible(gameObject, true);
    }

    public void UnlockUI()
    {
        UnityUtils.SetVisible(gameObject, false);
    }
}
