/*
 * Pops up a single daily bonus reward with an animated entry and exit. ShowDialog flags on the App
 * that the dialog was shown, opens the prefab and calls Initialize. Initialize fills the message
 * and title labels, creates the reward view and plays the entry curves. CloseDialog is overridden
 * so the exit curves run first and the base close happens only when they finish. UIManager input
 * is blocked for the span of each animation.
 */
using UnityEngine;

public class DailyBonusRewardDialog : AbstractClosableButtonsDialog
{
    public SpriteText TitleLabel;
    public SpriteText TitleLabelShadow;

    public SpriteText MessageTopLabel;
    public SpriteText MessageTopLabelShadow;

    public UIAnimationCurves CurvesBackgroundIn;
    public UIAnimationCurves CurvesContentIn;

    public Transform bonusViewPlaceholder;

    public static void ShowDialog(App app, DailyBonusReward reward, int day)
    {
        // The flag is set before the dialog is created, so it is already true while Initialize
        // runs.
        app.DailyBonusRewardDialogShown = true;

        DailyBonusRewardDialog dialog = ShowDialog(app, "DailyBonusRewardDialog") as DailyBonusRewardDialog;
        dialog.Initialize(reward, day);
    }

    protected override string GetPrefabName()
    {
        return "DailyBonusRewardDialog";
    }

    void Initialize(DailyBonusReward reward, int day)
    {
        // Wraps the day into 1..STEP for the message. With a STEP of 7, day 9 gives (8 % 7) + 1 =
        // 2 and day 7 gives 7. The day must be at least 1, since day 0 yields 0 under C#'s signed
        // remainder.
        int index = (day - 1) % DailyBonusHandler.STEP + 1;

        MessageTopLabel.Text = Zenmetor.Localization.Strings.GetStringFormat("IDS_DAILY_BONUS_REWARD_DIALOG_MESSAGE_TOP", index);
        UnityUtils.Scale(MessageTopLabel);
        // Each shadow label copies its main label's text after that text is set, and the two are
        // scaled separately.
        MessageTopLabelShadow.Text = MessageTopLabel.Text;
        UnityUtils.Scale(MessageTopLabelShadow);

        TitleLabel.Text = Zenmetor.Localization.Strings.GetString("IDS_DAILY_BONUS_REWARD_DIALOG_TITLE");
        UnityUtils.Scale(TitleLabel);
        TitleLabelShadow.Text = TitleLabel.Text;
        UnityUtils.Scale(TitleLabelShadow);

        // The reward view is built before the entry animation starts.
        ReferenceView.CreateReward(reward, bonusViewPlaceholder);

        StartAnimationIn();
    }

    public override void CloseDialog()
    {
        StartAnimationOut();
    }

    void StartAnimationIn()
    {
        // Elements are collected and both curve sets are reset to time 0, so the entry animation
        // plays from the start of the curves.
        CurvesBackgroundIn.CollectElements();
        CurvesContentIn.CollectElements();

        CurvesBackgroundIn.SetRelativeTime(0.0f);
        CurvesContentIn.SetRelativeTime(0.0f);

        // Steps run in order: block input, play the background curves, play the content curves,
        // then unblock input.
        ActionSequence actionSequence = new ActionSequence();
        actionSequence.Add(new Action_CallCompleteOnTerminate(delegate
                                                              {
                                                                  UIManager.instance.blockInput = true;
                                                              }));
        actionSequence.Add(new Action_RealtimeCurves(CurvesBackgroundIn));
        actionSequence.Add(new Action_RealtimeCurves(CurvesContentIn));
        actionSequence.Add(new Action_CallCompleteOnTerminate(delegate
                                                              {
                                                                  UIManager.instance.blockInput = false;
                                                              }));
        actionSequence.Start();
    }

    void StartAnimationOut()
    {
        ActionSequence actionSequence = new ActionSequence();
        actionSequence.Add(new Action_CallCompleteOnTerminate(delegate
                                                              {
                                                                  UIManager.instance.blockInput = true;
                                                              }));
        // The background branch waits 0.25 s of real time and then runs its curves with -1, while
        // the content curves run with -1 at once. Both branches are grouped in one ActionAccord.
        actionSequence.Add(new ActionAccord(
                               new ActionSequence(
                                   new ActionDelayRealtimeSec(0.25f),
                                   new Action_RealtimeCurves(CurvesBackgroundIn, -1)
                               ),
                               new Action_RealtimeCurves(CurvesContentIn, -1)
                           ));
        actionSequence.Add(new Action_CallCompleteOnTerminate(delegate
                                                              {
                                                                  UIManager.instance.blockInput = false;
                                                              }));
        // base.CloseDialog is the last step, after input is unblocked, so the dialog closes only
        // once the exit animation has finished.
        actionSequence.Add(new Action_CallCompleteOnTerminate(delegate
                                                              {
                                                                  base.CloseDialog();
                                                              }));
        actionSequence.Start();
    }
}
