using System;
using UnityEngine;
using Zenmetor.Localization;

/// <summary>
/// Side window of the battle result that offers to challenge friends: the player's event points,
/// the points this battle adds and the reward for a challenge.
/// </summary>
public class ChallengeSideWindow : MonoBehaviour
{
    public event Action OnChallengeButtonPressed;

    public UIAnimationCurves appearAnimation;
    public ButtonProcessor challengeButton;
    public SpriteText pointsText;
    public SpriteText pointsToAddText;
    public SpriteText rewardText;
    /// <summary>
    /// The reward line: its coin and amount.
    /// </summary>
    public GameObject reward;

    /// <summary>
    /// Shows the window beside the battle result; it is a root object, so it goes with the
    /// battle's level. A zero reward is not shown.
    /// </summary>
    public static ChallengeSideWindow ShowChallengeSideWindow(int userPoints, int pointsToAdd, int rewardSoft)
    {
        ChallengeSideWindow window = AssetBundlesUtils.LoadAndInstantiateUIPrefab<ChallengeSideWindow>();
        window.pointsText.Text = userPoints.ToString();
        window.pointsToAddText.Text = Strings.GetStringFormat("IDS_CHALLENGE_POINTS_ADDED", pointsToAdd);
        window.rewardText.Text = rewardSoft.ToString();
        UnityUtils.SetVisible(window.reward, rewardSoft > 0);
        window.appearAnimation.Play(1);
        return window;
    }

    /// <summary>
    /// Hides the reward once it was paid.
    /// </summary>
    public void HideReward()
    {
        UnityUtils.SetVisible(reward, false);
    }

    void Awake()
    {
        challengeButton.OnButtonPressed += () => LangUtils.InvokeEvent(OnChallengeButtonPressed);
    }
}
