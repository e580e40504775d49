using System.Collections;
using UnityEngine;

/// <summary>
/// Plays the sprite's animation number 0 after a start delay, once or looped with a pause
/// between the loops; Reset puts it back to its first frame.
/// </summary>
[RequireComponent(typeof(PackedSprite))]
public class PackedSpriteZeroAnimator : MonoBehaviour
{
    private Coroutine _animation;

    public void StartAnimation(float delay)
    {
        StartAnimation(delay, false, 0f);
    }

    /// <summary>
    /// A new start replaces the one under way.
    /// </summary>
    public void StartAnimation(float delay, bool loop, float loopPause)
    {
        Stop();
        _animation = StartCoroutine(Animate(delay, loop, loopPause));
    }

    public void Reset()
    {
        Stop();
        GetComponent<PackedSprite>().SetState(0);
    }

    private void Stop()
    {
        if (_animation != null)
        {
            StopCoroutine(_animation);
            _animation = null;
        }
    }

    private IEnumerator Animate(float delay, bool loop, float loopPause)
    {
        yield return new WaitForSeconds(delay);
        PackedSprite sprite = GetComponent<PackedSprite>();
        sprite.PlayAnim(0);
        while (loop)
        {
            yield return new WaitForSeconds(loopPause);
            sprite.PlayAnim(0);
        }
    }
}
