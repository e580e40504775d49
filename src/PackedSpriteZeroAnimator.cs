using UnityEngine;

/// <summary>
/// Plays the sprite's animation number 0 after a start delay, once or looped with a pause
/// between the loops; Reset puts it back to its first frame.
/// </summary>
[RequireComponent(typeof(PackedSprite))]
public class PackedSpriteZeroAnimator : MonoBehaviour
{
    public void StartAnimation(float delay)
    {
        throw new System.NotImplementedException();
    }

    public void StartAnimation(float delay, bool loop, float loopPause)
    {
        throw new System.NotImplementedException();
    }

    public void Reset()
    {
        throw new System.NotImplementedException();
    }
}
