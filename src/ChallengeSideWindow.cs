using System;
using UnityEngine;

/// <summary>
/// Side window of the battle result that offers to challenge friends: the player's event points,
/// the points this battle adds and the reward for a challenge.
/// </summary>
public class ChallengeSideWindow : MonoBehaviour
{
    public event Action OnChallengeButtonPressed;

    public UIAnimationCurves appearAnimation;
    public ButtonProcessor challengeButton;

    public static ChallengeSideWindow ShowChallengeSideWindow(int userPoints, int pointsToAdd, int rewardSoft)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Hides the reward once it was paid.
    /// </summary>
    public void HideReward()
    {
        throw new System.NotImplementedException();
    }

    void Awake()
    {
        challengeButton.OnButtonPressed += () => LangUtils.InvokeEvent(OnChallengeButtonPressed);
    }
}
