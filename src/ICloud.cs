using UnityEngine;

/// <summary>
/// The device's cloud storage for the save: it exists on the phone platform that has it.
/// </summary>
public class ICloud
{
    public bool IsSupported
    {
        get { return Application.platform == RuntimePlatform.IPhonePlayer; }
    }

    /// <summary>
    /// True when the player is signed in to the cloud storage.
    /// </summary>
    public bool IsAvailable
    {
        get { throw new System.NotImplementedException(); }
    }
}
