using UnityEngine;

/// <summary>
/// The app's library of sounds, kept beside the sound manager.
/// </summary>
public class SoundLibrary : MonoBehaviour
{
}
