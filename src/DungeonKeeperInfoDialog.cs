/*
 * Previews up to four possible rewards for the event's starting tier. Rewards are drawn in random
 * order, skipping hero packs the player already owns, and the first four kept become tappable
 * views. The first view is selected and shown in the preview plate, and tapping another view moves
 * the selection. Opening and closing play the same animation forwards and backwards behind a modal
 * overlay.
 */
using UnityEngine;
using System.Collections.Generic;

public class DungeonKeeperInfoDialog : AbstractClosableButtonsDialog 
{
    /// <summary>
    /// Upper limit on the number of reward views created.
    /// </summary>
    private static int SPECIAL_ITEMS_AMOUNT = 4;
    public UISpritesAlligner    itemsAlligner;
    public UIAnimationCurves    startAnimation;
    public GameObject           modalOverlay;
    public ReferencePlate       previewReferencePlate;
    
    private ReferenceView       _currentItemView;
    
    protected override string GetPrefabName() { return "DungeonKeeperInfoDialog"; }
    
    public static DungeonKeeperInfoDialog ShowDialog(App app, GameEvent currentEvent)
    {
        var dlg = ShowDialog(app, "DungeonKeeperInfoDialog") as DungeonKeeperInfoDialog;
        dlg.Initialize(currentEvent);
        return dlg;
    }
    
    private void Initialize(GameEvent currentEvent)
    {
        UnityUtils.SetVisible(modalOverlay, true);
        
        RewardRef[] rewardRefs = EventRef.GetPossibleRewards(currentEvent.eventRef, currentEvent.GetSpecific().tierStartedWith).ToArray();
        var itemsInventory = new List<RewardRef>();
        
        var rewardBag = new List<RewardRef>();
		// Draws one reward per pass through RandomUtils.GetUniqueElement, with rewardBag passed
		// alongside the candidates. A drawn hero pack the player already owns is skipped, so fewer
		// rewards than candidates may be kept.
		for (int i = 0; i < rewardRefs.Length; i++)
        {
            RewardRef reward = RandomUtils.GetUniqueElement(rewardBag, rewardRefs);
            if (reward.type == RewardRef.RewardType.HERO_PACK)
                if(_app.coreCtx.IsThereHero(reward.rewardId))
                    continue;
            itemsInventory.Add(reward);
        }
        
        for (int i = 0; i < itemsInventory.Count && i < SPECIAL_ITEMS_AMOUNT; i++)
        {
            RewardRef reward = itemsInventory[i];
            var referenceView = ReferenceView.Create(reward);
            referenceView.OnItemPressed += Handle_PreviewItemTaped;
            itemsAlligner.AddObject(referenceView.gameObject);
            
            // The first view created becomes the selected one and fills the preview plate.
            if (_currentItemView == null)
            {
                _currentItemView = referenceView;
                _currentItemView.selected = true;
                previewReferencePlate.SetReference(reward);
            }
        }
        
        startAnimation.CollectElements();
        startAnimation.Play();
        startAnimation.OnFinish += () => {
            UnityUtils.SetVisible(modalOverlay, false);
        };
    }
    
    /// <summary>
    /// _currentItemView is always set by the time any view can be tapped, because the first view
    /// created is selected.
    /// </summary>
    private void Handle_PreviewItemTaped(ReferenceView itemView)
    {
        _currentItemView.selected = false; 
        _currentItemView = itemView;
        _currentItemView.selected = true;
        previewReferencePlate.SetReference(itemView.reference);
    }
    
    /// <summary>
    /// Clears the app flag, then closes only after the reverse animation, with the overlay blocking
    /// input meanwhile.
    /// </summary>
    public override void CloseDialog()
    {
        _app.onDungeonKeeperInfoDialog = false;
        UnityUtils.SetVisible(modalOverlay, true);
        startAnimation.Play(-1);
        startAnimation.OnFinish += base.CloseDialog;
    }
}
