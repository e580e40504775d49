/*
 * Announces a delivered reward. Initialize fills the title, button text, extra text and reward
 * plate, then runs a staged intro animation. Any button press raises ButtonPressed and starts an
 * outro that ends by closing the dialog. lockOverlay is shown while either animation runs and is
 * hidden when the intro finishes.
 */
using Logic;
using Zenmetor.Localization;

public class BonusDeliveringDialog : AbstractButtonsDialog
{
    public ReferencePlate rewardPlate;
    public SpriteText nameLabel;
    public SpriteText descriptionLabelText;
    public ItemDescriptionLabel descriptionLabel;
    public SpriteText titleLabel;

    public SpriteText buttonTitle;
    public SpriteText additionalText;

    public UIAnimationCurves curvesTopLine;
    public UIAnimationCurves curvesBottomLine;
    public UIAnimationCurves curvesCollectButton;
    public UIAnimationCurves curvesBackground;
    public UIAnimationCurves curvesRewardItem;
    public UIAnimationCurves curvesTitle;

    public UnityEngine.GameObject lockOverlay;
    /// <summary>
    /// The three text arguments are expected to be localized already and are shown exactly as
    /// given.
    /// </summary>
    public static BonusDeliveringDialog ShowDialog(App app, ReferenceItem rewardRef, int amount, string localizedTitle, 
                                                   string localizedButtonTitle, string localizedAdditionalText)
    {
        BonusDeliveringDialog ret = ShowDialog(app, "BonusDeliveringDialog") as BonusDeliveringDialog;
        ret.Initialize(rewardRef, amount, localizedTitle, localizedButtonTitle, localizedAdditionalText);
        return ret;
    }

    protected override string GetPrefabName()
    {
        return "BonusDeliveringDialog";
    }

    private void Initialize(ReferenceItem rewardRef, int amount, string localizedTitle, string localizedButtonTitle, string localizedAdditionalText)
    {
        titleLabel.Text = localizedTitle;
        buttonTitle.Text = localizedButtonTitle;
        additionalText.Text = localizedAdditionalText;
        rewardPlate.SetReference(rewardRef, amount);        
        AnimationIn();
    }

    /// <summary>
    /// Every curve set collects its elements and resets to time 0 before sequencing, so each step
    /// starts from its first frame.
    /// </summary>
    private void AnimationIn()
    {
        curvesTopLine.CollectElements();
        curvesTopLine.SetRelativeTime(0.0f);
       
        curvesBottomLine.CollectElements();
        curvesBottomLine.SetRelativeTime(0.0f);

        curvesCollectButton.CollectElements();
        curvesCollectButton.SetRelativeTime(0.0f);

        curvesBackground.CollectElements();
        curvesBackground.SetRelativeTime(0.0f);

        curvesRewardItem.CollectElements();
        curvesRewardItem.SetRelativeTime(0.0f);

        curvesTitle.CollectElements();
        curvesTitle.SetRelativeTime(0.0f);

        // Order: overlay on, background, reward item, top and bottom lines together, title and
        // button together, overlay off, then the sound.
        ActionSequence sequence = new ActionSequence();

        sequence.Add(new ActionCall(delegate
        {
            UnityUtils.SetVisible(lockOverlay, true);
        }));
        sequence.Add(new Action_RealtimeCurves(curvesBackground));
        sequence.Add(new Action_RealtimeCurves(curvesRewardItem));
        sequence.Add(new ActionAccord(
            new Action_RealtimeCurves(curvesTopLine),
            new Action_RealtimeCurves(curvesBottomLine)));

        sequence.Add(new ActionAccord(
            new Action_RealtimeCurves(curvesTitle),
            new Action_RealtimeCurves(curvesCollectButton)));

        sequence.Add(new ActionCall(delegate 
            {
                UnityUtils.SetVisible(lockOverlay, false);
            }));

        sequence.Add(new ActionCall(delegate 
            {
                SoundManager.PlaySound("RuletBonus");
            }));
        sequence.Start();
    }

    /// <summary>
    /// Before playing backwards, the outro removes key 1 from the title and reward scale curves and
    /// from the button's Y-position curve, so these reverse without that key.
    /// </summary>
    private void AnimationOut()
    {
        curvesTitle.ScaleX.RemoveKey(1);
        curvesTitle.ScaleY.RemoveKey(1);

        curvesRewardItem.ScaleX.RemoveKey(1);
        curvesRewardItem.ScaleY.RemoveKey(1);

        curvesCollectButton.PositionY.RemoveKey(1);

        ActionSequence sequence = new ActionSequence();

        sequence.Add(new ActionCall(delegate
        {
            UnityUtils.SetVisible(lockOverlay, true);
        }));

        // The outro reverses the intro order: title and button first, then the lines with the
        // reward item, then the background.
        sequence.Add(new ActionAccord(
            new Action_RealtimeCurves(curvesTitle, -1),
            new Action_RealtimeCurves(curvesCollectButton, -1)));
        sequence.Add(new ActionAccord(
            new Action_RealtimeCurves(curvesTopLine, -1),
            new Action_RealtimeCurves(curvesBottomLine, -1),
            new Action_RealtimeCurves(curvesRewardItem, -1)));
            
        sequence.Add(new Action_RealtimeCurves(curvesBackground, -1));

        // CloseDialog runs only after the background's reverse animation has finished.
        sequence.Add(new ActionCall(delegate 
        {
            CloseDialog();
        }));
        sequence.Start();
    }

    /// <summary>
    /// Enables or disables the button with id "collect" through its processor.
    /// </summary>
    private void SetButtonsLocked(bool locked)
    {
        if (locked)
        {
            GetButton("collect").buttonProcessor.SetDisabled();
        }
        else
        {
            GetButton("collect").buttonProcessor.SetEnabled();
        }
    }

    /// <summary>
    /// The base handler is not called; every button id raises the event and starts the outro.
    /// </summary>
    protected override void OnButtonPressed(string buttonID)
    {
        LangUtils.InvokeEvent(ButtonPressed, buttonID);
        AnimationOut();
    }
}
