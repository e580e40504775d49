using UnityEngine;
using Zenmetor.Plugins.ASocial;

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
    /// True when the player is signed in to the cloud storage: the game services' account,
    /// which keeps the save.
    /// </summary>
    public bool IsAvailable
    {
        get { return PlayGameServices.IsSignedIn; }
    }
}
