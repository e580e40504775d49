/*
 * Starts a daily bonus item's looping animations: a sprite mark animation and a transparency curve
 * collected first and then played forever.
 */
using UnityEngine;

public class DailyBonusItemAnimation : MonoBehaviour
{
    public PackedSpriteZeroAnimator markAnimation;
    public UIAnimationCurves transparencyAnimation;

    public void StartAnimation()
    {
        markAnimation.StartAnimation(0.1f, true, 0.5f);

        transparencyAnimation.CollectElements();
        transparencyAnimation.PlayForever = true;
        transparencyAnimation.Play();
    }
}
