/*
 * Presents a received item, either a runic item or a plain meta item, with caller-supplied title,
 * button and extra text, then plays a staged reveal. Both Initialize overloads fill the item view,
 * name and description the same way and end in AnimationIn. Any button press raises ButtonPressed
 * and then runs AnimationOut, which plays the reveal's curves in reverse grouping and closes the
 * dialog as its last step.
 */
using UnityEngine;

public class ItemDeliveringDialog : AbstractButtonsDialog
{
    public SpriteText nameLabel;
    public SpriteText descriptionLabelText;
    public ItemDescriptionLabel descriptionLabel;
    public SpriteText titleLabel;
    public SpriteText buttonTitle;
    public Transform itemViewPlaceholder;
    public SpriteText itemTitleLabel;
    public ItemDescriptionLabel itemDescriptionLabel;
    public SpriteText additionalText;
    
    public UIAnimationCurves curvesTopLine;
    public UIAnimationCurves curvesBottomLine;
    public UIAnimationCurves curvesCollectButton;
    public UIAnimationCurves curvesBackground;
    public UIAnimationCurves curvesRewardItem;
    public UIAnimationCurves curvesTitle;
    
    public GameObject lockOverlay;
    
    public static ItemDeliveringDialog ShowDialog(App app, MetaRunicItem runicItem, string localizedTitle, string localizedButtonTitle, string localizedAdditionalText)
    {
        ItemDeliveringDialog dlg = AbstractDialog.ShowDialog(app, "ItemDeliveringDialog") as ItemDeliveringDialog;
        dlg.Initialize(runicItem, localizedTitle, localizedButtonTitle, localizedAdditionalText);
        return dlg;
    }
    
    public static ItemDeliveringDialog ShowDialog(App app, MetaItem item, string localizedTitle, string localizedButtonTitle, string localizedAdditionalText)
    {
        ItemDeliveringDialog dlg = AbstractDialog.ShowDialog(app, "ItemDeliveringDialog") as ItemDeliveringDialog;
        dlg.Initialize(item, localizedTitle, localizedButtonTitle, localizedAdditionalText);
        return dlg;
    }
    
    protected override string GetPrefabName()
    {
        return "ItemDeliveringDialog";
    }
    
    private void Initialize(MetaRunicItem runicItem, string localizedTitle, string localizedButtonTitle, string localizedAdditionalText)
    {
        // The view prefab is instantiated into itemViewPlaceholder. A runic item takes its display
        // name from its first component's item reference, so components must hold at least one
        // entry.
        RunicItemView view = AssetBundlesUtils.LoadAndInstantiateUIPrefab<RunicItemView>(itemViewPlaceholder);
        view.SetItem(runicItem);
        itemTitleLabel.Text = runicItem.reference.components[0].itemRef.name;
        itemDescriptionLabel.SetItem(runicItem.itemProperties);
        
        titleLabel.Text = localizedTitle;
        buttonTitle.Text = localizedButtonTitle;
        additionalText.Text = localizedAdditionalText;
        AnimationIn();
    }

    private void Initialize(MetaItem item, string localizedTitle, string localizedButtonTitle, string localizedAdditionalText)
    {
        // Same steps as the runic overload, but with a plain ItemView and the item's own reference
        // for the name.
        ItemView view = AssetBundlesUtils.LoadAndInstantiateUIPrefab<ItemView>(itemViewPlaceholder);
        view.SetMetaItem(item);
        itemTitleLabel.Text = item.itemRef.name;
        itemDescriptionLabel.SetItem(item.itemProperties);
        
        titleLabel.Text = localizedTitle;
        buttonTitle.Text = localizedButtonTitle;
        additionalText.Text = localizedAdditionalText;
        AnimationIn();
    }
    
    private void AnimationIn()
    {
        // Every curve set collects its elements and is set to relative time 0 before the sequence
        // starts, so each part is placed at the start of its curve before any step runs.
        curvesTopLine.CollectElements();
        curvesTopLine.SetRelativeTime(0);
        
        curvesBottomLine.CollectElements();
        curvesBottomLine.SetRelativeTime(0);
        
        curvesCollectButton.CollectElements();
        curvesCollectButton.SetRelativeTime(0);
        
        curvesBackground.CollectElements();
        curvesBackground.SetRelativeTime(0);
        
        curvesRewardItem.CollectElements();
        curvesRewardItem.SetRelativeTime(0);
        
        curvesTitle.CollectElements();
        curvesTitle.SetRelativeTime(0);
        
        // Steps run in order: lockOverlay on, background, reward item, then the top and bottom
        // lines grouped into one step, then the title and collect button grouped into one step,
        // overlay off, and finally the sound.
        ActionSequence sequence = new ActionSequence();
        sequence.Add(new ActionCall(() => {
            // lockOverlay is shown from the first step and hidden only after the last curve step.
            UnityUtils.SetVisible(lockOverlay, true);
        }));
        sequence.Add(new Action_RealtimeCurves(curvesBackground));
        sequence.Add(new Action_RealtimeCurves(curvesRewardItem));
        sequence.Add(new ActionAccord(new GameAction[] {
            new Action_RealtimeCurves(curvesTopLine),
            new Action_RealtimeCurves(curvesBottomLine)
        }));
        sequence.Add(new ActionAccord(new GameAction[] {
            new Action_RealtimeCurves(curvesTitle),
            new Action_RealtimeCurves(curvesCollectButton)
        }));
        sequence.Add(new ActionCall(() => {
            UnityUtils.SetVisible(lockOverlay, false);
        }));
        sequence.Add(new ActionCall(() => {
            SoundManager.PlaySound("RuletBonus");
        }));
        sequence.Start();
    }
    
    private void AnimationOut()
    {
        // Removes the key at index 1 from the title and reward-item scale curves and from the
        // button's Y-position curve before the reverse run. These edits are not undone anywhere in
        // this class.
        curvesTitle.ScaleX.RemoveKey(1);
        curvesTitle.ScaleY.RemoveKey(1);
        curvesRewardItem.ScaleX.RemoveKey(1);
        curvesRewardItem.ScaleY.RemoveKey(1);
        curvesCollectButton.PositionY.RemoveKey(1);
                
        ActionSequence sequence = new ActionSequence();
        sequence.Add(new ActionCall(() => {
            UnityUtils.SetVisible(lockOverlay, true);
        }));
        // The out-sequence runs the curve sets with a -1 argument in the reverse of the
        // in-animation's grouping: title and button, then lines with the item, then background,
        // and only then CloseDialog.
        sequence.Add(new ActionAccord(new GameAction[] {
            new Action_RealtimeCurves(curvesTitle, -1),
            new Action_RealtimeCurves(curvesCollectButton, -1)
        }));
        sequence.Add(new ActionAccord(new GameAction[] {
            new Action_RealtimeCurves(curvesTopLine, -1),
            new Action_RealtimeCurves(curvesBottomLine, -1),
            new Action_RealtimeCurves(curvesRewardItem, -1)
        }));
        sequence.Add(new Action_RealtimeCurves(curvesBackground, -1));
        sequence.Add(new ActionCall(() => {
            CloseDialog();
        }));
        sequence.Start();
    }
    
    /// <summary>
    /// GetButton("collect") requires the prefab to have a button with the id "collect".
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
    /// Subscribers get the button id before any closing begins; the dialog itself closes only when
    /// AnimationOut's last step runs.
    /// </summary>
    protected override void OnButtonPressed(string buttonID)
    {
        LangUtils.InvokeEvent<string>(ButtonPressed, buttonID);
        AnimationOut();
    }
}
