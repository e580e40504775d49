/*
 * Decides from the player's win and loss streaks whether to suggest upgrading an equipped item,
 * and if so shows a dialog pointing to it. ShowDialog turns the win streak into milestones of a
 * configured step, collects the upgradable items equipped on party heroes, and picks one of the
 * five highest-upgraded at random. The Show button opens the Inventory on that hero's slot, either
 * by leaving the map for the UI screen or by switching screens in the running UI.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ItemUpgradeReadyDialog : AbstractDialog
{
    public SpriteText TitleLabel;
    public SpriteText TitleLabelShadow;
    public SpriteText MessageTopLabel;
    public SpriteText MessageTopLabelShadow;
    public UIButton ShowButton;
    public UIButton CloseButton;
    
    public UIAnimationCurves CurvesBackgroundIn;
    public UIAnimationCurves CurvesContentIn;
    
    public SimpleSprite ItemImage;
    public SpriteText ItemLabel;
    public SpriteText ItemLabelShadow;
    public PackedSprite ItemBackground;
    public SpriteText ItemLevel;
    public SpriteText ItemNextLevel;
    
    private Context _ctx;
    private HeroItem _heroItem;
    
    public static bool ShowDialog(App app, Context ctx)
    {
        // The dialog is never shown during the tutorial, and a threshold of zero or less turns it
        // off entirely.
        if (app.coreCtx.isTutorial)
            return false;
        
        int maxWinAmountInRow = app.conf.player.winAmountInRowToShowItemUpgradeReadyDialog;
        if (maxWinAmountInRow <= 0)
            return false;
        
        // Any current loss streak resets the stored milestone index to 0, so the next win streak
        // can trigger the dialog again from its first milestone.
        if (app.coreCtx.analytics.loseAmountInRow > 0)
        {
            app.coreCtx.player.lastItemUpgradeReadyDialogShownIndex = 0;
            app.saveFlags.Set(SaveManager.SaveType.Core);
        }
            
        // Integer division turns the win streak into a milestone number: with a step of 3, streaks
        // of 3 to 5 give 1 and streaks of 6 to 8 give 2. The dialog can appear only when that
        // number exceeds the stored one, so at most once per milestone.
        int calcedIndex = app.coreCtx.analytics.winAmountInRow / maxWinAmountInRow;
        if (app.coreCtx.player.lastItemUpgradeReadyDialogShownIndex < calcedIndex)
        {
            // The milestone is recorded and flagged for saving before any item is looked for, so
            // it is used up even when no item qualifies and no dialog opens.
            app.coreCtx.player.lastItemUpgradeReadyDialogShownIndex = calcedIndex;
            app.saveFlags.Set(SaveManager.SaveType.Core);
            
            List<HeroItem> heroItems = new List<HeroItem>();
            List<Hero> heroes = app.coreCtx.heroesInParty.Get();
            foreach (Hero hero in heroes)
            {
                ICollection<IEquippable> equipments = app.coreCtx.EquipedItems(hero.refId).Values;
                foreach (IEquippable equipment in equipments)
                {
                    Item item = equipment as Item;
                    // An equipped entry qualifies only if it is an Item, is upgradable, and its
                    // available upgrade level is above its current one.
                    if (item != null && item.isUpgradable())
                    {
                        int availableLevel = ItemView.GetAvailableUpgradeLevel(item, app);
                        if (availableLevel > (int)item.upgrade)
                        {
                            heroItems.Add(new HeroItem(hero, item));
                        }
                    }
                }
            }
            
            if (heroItems.Count > 0)
            {
                // Sorts in descending order of current upgrade level, so the highest-upgraded
                // items come first.
                heroItems.Sort(delegate(HeroItem a, HeroItem b) {
                    return (int)b.item.upgrade - (int)a.item.upgrade;
                });
                
                //Choose one item from first five
                int max = Mathf.Min(heroItems.Count, 5);
                // Random.Range with ints excludes the upper bound, so the index falls in 0 to max
                // - 1. With 8 candidates that is one of the first five; with 2 it is either one.
                HeroItem heroItem = heroItems[UnityEngine.Random.Range(0, max)];
                                                
                ItemUpgradeReadyDialog dlg = AbstractDialog.ShowDialog(app, "ItemUpgradeReadyDialog") as ItemUpgradeReadyDialog;
                dlg.Initialize(ctx, heroItem);
                return true;
            }
        }
        
        return false;
    }
    
    protected override string GetPrefabName()
    {
        return "ItemUpgradeReadyDialog";
    }
    
    private void Initialize(Context ctx, HeroItem heroItem)
    {
        _ctx = ctx;
        _heroItem = heroItem;
        
        ItemRef itemRef = heroItem.item.GetReference();
        
        MessageTopLabel.Text = Zenmetor.Localization.Strings.GetString("IDS_ITEM_UPGRADE_READY_DIALOG_MESSAGE_TOP");
        TitleLabel.Text = Zenmetor.Localization.Strings.GetString("IDS_ITEM_UPGRADE_READY_DIALOG_TITLE");
        ShowButton.Text = Zenmetor.Localization.Strings.GetString("IDS_ITEM_UPGRADE_READY_DIALOG_OK");
        
        MessageTopLabelShadow.Text = MessageTopLabel.Text;
        TitleLabelShadow.Text = TitleLabel.Text;
        
        ShowButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnShowButtonPressed;
        
        CloseButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnCloseButtonPressed;
        
        string texturePath = App.uiTexturesPath + "Items/" + itemRef.texture;
        // If the texture fails to load, ItemImage keeps whatever texture and UVs the prefab had.
        Texture2D texture = AssetBundlesUtils.CheckLoadAndInstantiateTexture(texturePath);
        if (texture != null)
        {
            ItemImage.SetTexture(texture);
            ItemImage.SetUVs(new Rect(0f, 0f, 1f, 1f));
        }
        
        ItemProperties itemProperties = new ItemProperties(itemRef);
        ItemLabel.Text = itemProperties.GetFullItemNameLocalized(false);
        ItemLabelShadow.Text = ItemLabel.Text;
        
        ItemLevel.Text = _heroItem.item.upgrade.ToString();
        // The next level shown is the current upgrade plus one, regardless of how high the
        // available upgrade level is.
        ItemNextLevel.Text = ((int)_heroItem.item.upgrade + 1).ToString();
        
        ItemBackground.Color = _app.conf.shopConfig.rarityItemsColours[(int)itemRef.rarity];
        
        StartAnimationIn();
    }
    
    private void OnShowButtonPressed()
    {
        // The GUI slot is the map entry whose ItemSlot equals the item's slot. With no match it
        // stays NONE and is still passed on.
        ItemSlotGUI guiSlot = ItemSlotGUI.NONE;
        Dictionary<ItemSlotGUI, ItemSlot> gui2slotMap = _heroItem.hero.GetReference().guiSlotToSlotMap;
        foreach (KeyValuePair<ItemSlotGUI, ItemSlot> kvp in gui2slotMap)
        {
            if (kvp.Value == _heroItem.item.slot)
            {
                guiSlot = kvp.Key;
                break;
            }
        }
        // From a started map context, the dialog hands a start-up profile to
        // SwitchToUIScreenFromMap and closes at once without the out-animation. In the running UI
        // it switches to Inventory if needed and animates out. If neither context is started,
        // nothing happens and the dialog stays open.
        if (_ctx is MapContext && _app.mapCtx.started)
        {
            UIContextStartUpProfile profile = new UIContextStartUpProfile();
            profile.currentClassHeroId = _heroItem.hero.GetReference().id;
            profile.screenNameToStart = "Inventory";
            profile.currentInventorySlot = guiSlot;
            _app.SwitchToUIScreenFromMap(profile);
            CloseDialog();
        }
        else if (_app.uiCtx.started)
        {
            if (_app.uiCtx.currentScreen.Name() != "Inventory")
            {
                _app.uiCtx.SwitchScreenTo("Inventory");
            }
            _app.uiCtx.currentHero = _heroItem.hero;
            InventoryScreen inventoryScreen = _app.uiCtx.GetScreen("Inventory") as InventoryScreen;
            inventoryScreen.TerminatHeroesListShowing();
            inventoryScreen.EnableGUISlot(guiSlot);
            StartAnimationOut();
        }
    }
    
    private void OnCloseButtonPressed()
    {
        StartAnimationOut();
    }
    
    private void StartAnimationIn()
    {
        UIActionUtils.StartDialogAnimationIn(CurvesBackgroundIn, CurvesContentIn);    
    }
    
    private void StartAnimationOut()
    {
        // The close runs in the out-animation's delegate. Unlike the other dialogs here, this
        // calls the base CloseDialog, since this class does not override it.
        UIActionUtils.StartDialogAnimationOut(CurvesBackgroundIn, CurvesContentIn, delegate {
            CloseDialog();
        });
    }
    
    /// <summary>
    /// Pairs a party hero with one of its equipped items, so the chosen suggestion keeps both for
    /// the labels and for navigation.
    /// </summary>
    private class HeroItem
    {
        public Hero hero;
        public Item item;
        
        public HeroItem(Hero targetHero, Item targetItem)
        {
            hero = targetHero;
            item = targetItem;
        }
    }
}
