/*
 * Drives a Unity screen that pairs a hero's equipment slots with a scrolling list of entries,
 * either the shop catalogue or the player's own inventory, plus an optional featured-item plate.
 * Init connects the events of the list, the slots container and its preview panel to the private
 * handlers here. Init must run before the hero or content type is set, because those paths use the
 * core context and shop config it stores. Each list rebuild goes through GetListContent, which
 * wraps shop entries, owned items, boxes and runic items as MetaItem objects. Handlers that change
 * ownership or equipment set the core save flag, refresh the slots and the list, and log
 * analytics.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Zenmetor.Localization;
using Zenmetor;

public class ItemsScreenGui : MonoBehaviour {


    public ItemsList itemsList;
    public SlotsContainer slotsContainer;
    public FeaturedItemGui featuredItemPlate;
    private IShopConfigProvider _shopConfigProvider;
    private CoreContext _coreCtx;
    /// <summary>
    /// Selects STORE or INVENTORY content; read by every list rebuild and by the featured-item
    /// logic.
    /// </summary>
    private ItemsList.ContentType _contentType;
    /// <summary>
    /// Holds the screen position saved before the screen is moved to z -1000 while a crafting
    /// dialog is open; it is restored when the dialog closes.
    /// </summary>
    private Vector3 _storeScreenPos;
    private Hero _hero;

    /// <summary>
    /// Last slot chosen by a slot tap or an item selection; starts as NONE.
    /// </summary>
    private ItemSlotGUI _selectedGuiSlot = ItemSlotGUI.NONE;

    public Hero hero {
        get {
            return _hero;
        }
        // Assigning the hero already shown returns at once. Any other value, null included,
        // rebuilds the list for the current tab, reassigns the slots and re-evaluates the featured
        // plate.
        set {
            if (_hero == value) {
                return;
            }
            _hero = value;

            this.itemsList.SetHero(_hero);
            this.itemsList.SetContent(GetListContent(_contentType), _contentType);

            this.slotsContainer.SetHero(_hero, _coreCtx);

            UpdateFeaturedItem();
        }
    }

    /// <summary>
    /// Shows a featured item only on the store tab, only when the plate exists and only when the
    /// app config enables it; in every other case the plate is cleared. If the UI context has no
    /// featured item, the plate is cleared as well.
    /// </summary>
    private void UpdateFeaturedItem() {
        if ( _contentType == ItemsList.ContentType.STORE && featuredItemPlate != null && _coreCtx.app.conf.featuredItemEnabled)
        {
            ItemShopItem fItem = _coreCtx.app.uiCtx.GetFeaturedItem();

            if ( fItem == null ) {
                featuredItemPlate.SetItem(null);
                return;
            }
            // Pairs the shop entry with the item definition found under the same id, and asks the
            // list for the item to compare it against.
            MetaItem mItem = new MetaItem(new MetaItem.Profile() {
                shopItem = fItem,
                itemRef = Reference.Find<ItemRef>(fItem.id)
            }, _coreCtx);

            MetaItem compareItem = this.itemsList.GetCompareItem(mItem);

            featuredItemPlate.SetItem(mItem, compareItem);
        }
        else {
            featuredItemPlate.SetItem(null);
        }
    }

    public ItemSlotGUI selectedGuiSlot {
        get {
            return _selectedGuiSlot;
        }
        // Assigning runs the same highlight-and-scroll logic as a tap on that slot.
        set {
            _selectedGuiSlot = value;
            SlotTapped(_selectedGuiSlot);
        }
    }

    public void Init(CoreContext coreContext, IShopConfigProvider shopConfigProvider, ItemsList.ContentType contentType) {
        // A non-null core context marks Init as done, so later calls return immediately and events
        // are never subscribed twice.
        if (this._coreCtx != null) {
            return;
        }

        // Places the slots container at the left-centre point and the list at the right-centre
        // point, both measured from half the screen width. Example: width 960 with left centre x
        // 240 gives diff 480 - 240 = 240, so the container moves to x -240.
        float diff = UIScreen.GetEZWidth() / 2 - UIScreen.GetLeftCenter().x;;
        this.slotsContainer.transform.localPosition = new Vector3(-diff, this.slotsContainer.transform.localPosition.y, this.slotsContainer.transform.localPosition.z);

        diff = UIScreen.GetRightCenter().x - UIScreen.GetEZWidth() / 2;
        this.itemsList.transform.localPosition = new Vector3(diff, this.itemsList.transform.localPosition.y, this.itemsList.transform.localPosition.z);

        // These must be stored before the list is filled, because GetListContent reads the
        // context, the shop config and the content type.
        this._coreCtx = coreContext;
        this._shopConfigProvider = shopConfigProvider;
        this._contentType = contentType;


        this.itemsList.Init(_coreCtx);
        this.itemsList.SetContent(GetListContent(_contentType), _contentType);
        this.itemsList.OnItemBuyPressed += BuyItemAttept;
        this.itemsList.OnItemUnequipPressed += UnequipItem;
        this.itemsList.OnItemUpgradePressed += UpgradeItem;
        this.itemsList.OnItemEquipPressed += AtteptEquipItem;
        this.itemsList.OnItemSellPressed += AttemptSellItem;
        this.itemsList.OnItemPicturePressed += ItemTapped;
        this.itemsList.OnOpenBoxPressed += OpenBox;

        this.slotsContainer.Init();
        this.slotsContainer.SlotGUISelected += SlotTapped;
        this.slotsContainer.itemPreview.unequipButtonTapped += UnequipPreviewItem;
        this.slotsContainer.itemPreview.upgradeButtonTapped += UpgradePreviewItem;
        this.slotsContainer.itemPreview.fuseButtonTapped += FusePreviewItem;

        // On a fresh component _hero is already null, so this returns early in the setter.
        this.hero = null;
        featuredItemPlate.FeaturedItemBought += BuyFeaturedItemAttempt;
    }

    /// <summary>
    /// Switching tabs rebuilds the list, scrolls it back to the top and re-evaluates the featured
    /// plate.
    /// </summary>
    public void SetContentType(ItemsList.ContentType contentType) {
        _contentType = contentType;
        UpdateContent();
        UpdateFeaturedItem();
    }

    public void Show() {
    }

    /// <summary>
    /// Clears only the featured plate; the list and the slots keep their content.
    /// </summary>
    public void Hide() {
        if ( featuredItemPlate != null ) {
            featuredItemPlate.SetItem(null);
        }
    }

    /// <summary>
    /// Unlike the hero setter, this has no equality check: it always rebuilds the list and the
    /// slots and resets the scroll to 0.
    /// </summary>
    public void UpdateContent()
    {
        itemsList.SetHero(_hero);
        itemsList.SetContent(GetListContent(_contentType), _contentType);
        slotsContainer.SetHero(_hero, _coreCtx);
        itemsList.scrollList.ScrollListTo(0);
    }

    /// <summary>
    /// Maps a tapped slot to the item category to scroll to and to the slots to light up. Without a
    /// hero, the default category and only the tapped slot are used. With a hero, the class's two
    /// maps override each of these separately. Each falls back to the default when the slot is
    /// missing from that map.
    /// </summary>
    private void SlotTapped(ItemSlotGUI guiSlot) {
        ItemCategory category = ItemCategory.NONE;
        var slotsToHighlight = new List<ItemSlotGUI>();
        if (this.hero == null) {
            category = EquipingSlot.AccordingDefaultCategory(guiSlot);
            slotsToHighlight.Add(guiSlot);

        } else {
            var heroRef = Reference.Find<ClassHeroRef>(hero.refId);
            if (heroRef.guiSlotToCategoryMap.ContainsKey(guiSlot)) {
                category = heroRef.guiSlotToCategoryMap[guiSlot];

            } else {
                category = EquipingSlot.AccordingDefaultCategory(guiSlot);
            }
            if (heroRef.guiSlotsHighlighting.ContainsKey(guiSlot)) {
                slotsToHighlight.AddRange(heroRef.guiSlotsHighlighting[guiSlot]);

            } else {
                slotsToHighlight.Add(guiSlot);
            }
        }
        this.slotsContainer.HighlightSlots(slotsToHighlight);
        this.itemsList.ScrollToCategory(category);
        // Writes the field directly, so the selectedGuiSlot setter does not call back into this
        // method.
        _selectedGuiSlot = guiSlot;
    }

    private void BuyFeaturedItemAttempt(MetaItem metaItem) {
        // The currency is hard only when the string is exactly "hard". The confirmation dialog
        // opens only if the affordability check passes, and the actual purchase runs in
        // BuyFeaturedItem after confirmation.
        if (StandardDialog.CanBuyDialog(_coreCtx.app, metaItem.shopItem.currency == "hard", metaItem.shopItem.price, false, "Buy Featured Item")) {
            var buyDialog = ItemBuyConfirmationDialog.ShowDialog(_coreCtx.app, metaItem);
            buyDialog.OnItemPurchaseConfirmed += BuyFeaturedItem;
        }
    }

    /// <summary>
    /// Charges the player, adds the bought item to inventory, saves, logs the purchase with the
    /// featured flag set to true, resets the featured item and then tries to equip the item on a
    /// hero.
    /// </summary>
    private void BuyFeaturedItem(MetaItem metaItem) {
        var playerData = _coreCtx.player;
        var isHard = metaItem.shopItem.currency == "hard";
        var price = metaItem.shopItem.price;
        string reason = "featured: " + metaItem.shopItem.id;
        // Hard currency is only reported through the debit call. Any other currency also lowers
        // the local soft balance before the soft debit is reported.
        if (isHard) {
            CaldaTecHelper.SubtractCurrency(price, "DEBIT_IN_APP_PURCHASE", reason);
        } else if (!isHard) {
            playerData.soft -= price;
            CaldaTecHelper.SubtractSoftCurrency(price, "DEBIT_SC", reason);
        }

        var itm = _coreCtx.AddItemToInventory(metaItem.itemRef.id, "Featured", false);
        
        metaItem.item = itm as Item;

        _coreCtx.app.saveFlags.Set(SaveManager.SaveType.Core);
        GameAnalytics.Log_ITEM_PURCHASED(metaItem.itemRef, metaItem.shopItem.price, metaItem.shopItem.currency, true);
        _coreCtx.app.socialHandler.ReportPurchaseItems(1);
        _coreCtx.app.uiCtx.ResetFeaturedItem();

        // Equips the item on the shown hero when it can take the item type, then refreshes that
        // hero's slots and the plate. Otherwise the first hero in core-context order that can take
        // the item equips it and becomes the UI's current hero. If no hero can, the item stays in
        // inventory.
        if (hero != null && hero.CanEquipItem(metaItem.itemRef.typeRef))
        {
            hero.EquipItem(itm, _coreCtx);
            slotsContainer.SetHero(hero, _coreCtx);
            UpdateFeaturedItem();
        } else
        {
            foreach (var h in _coreCtx.heroes)
            {
                if (h.CanEquipItem(metaItem.itemRef.typeRef))
                {
                    h.EquipItem(itm, _coreCtx);
                    _coreCtx.app.uiCtx.currentHero = h;
                    break;
                }
            }
        }

    }

    /// <summary>
    /// Null entries and the EMPTY entry do nothing. For a real item, the slots mapped from its
    /// type's first slot are highlighted and the first of them is recorded as selected.
    /// </summary>
    private void ItemTapped(MetaItem metaItem) {
        if (metaItem != null && !metaItem.state.Has(MetaItem.State.EMPTY)) {
            var slots = EquipingSlot.AccordingSlots(metaItem.itemRef.typeRef.firstSlot);
            slotsContainer.HighlightSlots(slots);
            _selectedGuiSlot = slots[0];
        }
    }
    #region Buy Item

    /// <summary>
    /// A plain item needs the INSHOP state; a runic item needs its runic entry to be INSHOP. Any
    /// other entry is ignored. Both cases open the same confirmation dialog.
    /// </summary>
    private void BuyItemAttept(MetaItem metaItem) {
        if ( metaItem.state.Has(MetaItem.State.INSHOP))
        {
            if (StandardDialog.CanBuyDialog(this._coreCtx.app, metaItem.shopItem.currency == "hard", metaItem.shopItem.price, false, metaItem.shopItem.id))
            {
                var buyDialog = ItemBuyConfirmationDialog.ShowDialog(this._coreCtx.app, metaItem);
                // The lambda captures this entry, so the confirmed purchase acts on the exact row
                // that was pressed.
                buyDialog.OnPurchaseConfirmed += () => BuyItem(metaItem);
            }
        }
        else if ( metaItem.state.Has(MetaItem.State.RUNIC) && metaItem.runicItem.state.Has(MetaRunicItem.State.INSHOP))
        {
            if (StandardDialog.CanBuyDialog(this._coreCtx.app, metaItem.runicItem.shopItem.currency == "hard", metaItem.runicItem.shopItem.price, false, metaItem.runicItem.shopItem.id))
            {
                var buyDialog = ItemBuyConfirmationDialog.ShowDialog(this._coreCtx.app, metaItem);
                buyDialog.OnPurchaseConfirmed += () => BuyItem(metaItem);
            }
        }
    }

    /// <summary>
    /// For a RUNIC entry, the currency, price and reason come from the runic shop entry; otherwise
    /// they come from the plain shop entry. The same rule picks the values sent to analytics.
    /// </summary>
    private void BuyItem(MetaItem metaItem) {
        var playerData = this._coreCtx.player;
        var isHard = ( metaItem.state.Has(MetaItem.State.RUNIC)? metaItem.runicItem.shopItem.currency : metaItem.shopItem.currency)  == "hard";
        var price = metaItem.state.Has(MetaItem.State.RUNIC) ? metaItem.runicItem.shopItem.price : metaItem.shopItem.price;
        string reason = metaItem.state.Has(MetaItem.State.RUNIC) ? metaItem.runicItem.shopItem.id : metaItem.shopItem.id;
        if (isHard)
        {
            CaldaTecHelper.SubtractCurrency(price, "DEBIT_IN_APP_PURCHASE", reason);
        }
        else if (!isHard)
        {
            playerData.soft -= price;
            CaldaTecHelper.SubtractSoftCurrency(price, "DEBIT_SC", reason);
        }

        // The inventory add goes through the shared id interface, so both kinds use one call. The
        // result is then cast to RunicItem or Item and attached to the matching wrapper.
        var itm = _coreCtx.AddItemToInventory(metaItem.iitemRef.GetId(), "Shop", false);

        _coreCtx.app.saveFlags.Set(SaveManager.SaveType.Core);
        if (metaItem.state.Has(MetaItem.State.RUNIC))
        {
            metaItem.runicItem.item = itm as RunicItem;
        }
        else
        {
            metaItem.item = itm as Item;
        }
        // Redraws only this entry's row, with its compare item, instead of rebuilding the whole
        // list.
        metaItem.uiElement.SetItem(metaItem, itemsList.GetCompareItem(metaItem));
        SoundManager.PlaySound("BuyItem");
        GameAnalytics.Log_ITEM_PURCHASED(
            metaItem.iitemRef.GetItemRef(), 
            metaItem.state.Has(MetaItem.State.RUNIC) ? metaItem.runicItem.shopItem.price : metaItem.shopItem.price,
            metaItem.state.Has(MetaItem.State.RUNIC) ? metaItem.runicItem.shopItem.currency : metaItem.shopItem.currency,
            false);
        _coreCtx.app.socialHandler.ReportPurchaseItems(1);
    }

    #endregion

    private void UnequipItem(MetaItem metaItem) {
        // Returns without change for entries that are not owned and for items already in
        // inventory.
        if ( !metaItem.state.Has(MetaItem.State.OWNED) ) {
            return;
        }
        if ( metaItem.item.slot == ItemSlot.INVENTORY) {
            return;
        }
        // Unequips by clearing the owner and moving the item back to the INVENTORY slot, then
        // saves and refreshes the slots and the list.
        metaItem.item.ownerId = string.Empty;
        metaItem.item.slot = ItemSlot.INVENTORY;
        this._coreCtx.app.saveFlags.Set(SaveManager.SaveType.Core);
        this.slotsContainer.SetHero(this.hero, _coreCtx);        
        this.itemsList.SetContent(GetListContent(_contentType), _contentType);
    }

    #region Sell

    private void AttemptSellItem(MetaItem metaItem) {        
        // The sale is confirmed through a dialog whose callback runs SellItem. The inventory
        // list's hero is reset right after the dialog is shown, before any confirmation.
        StandardDialog.SellAttemptDialog(_coreCtx, metaItem, () => this.SellItem(metaItem));
        if ( _contentType == ItemsList.ContentType.INVENTORY) {
            itemsList.SetHero(hero);
        }
    }

    private void SellItem(MetaItem metaItem) {
        // Redraws the row, and on the inventory tab rebuilds the whole list from the core context.
        metaItem.uiElement.SetItem(metaItem);
        if ( _contentType == ItemsList.ContentType.INVENTORY) {
            this.itemsList.SetContent(GetListContent(ItemsList.ContentType.INVENTORY), _contentType);
        }
        SoundManager.PlaySound("LootTap");
    }

    #endregion

    #region Equip


    private void AtteptEquipItem(MetaItem metaItem) {
        // Without a hero, only the not-applicable dialog is shown.
        if (this.hero == null) {
            NotApplicableItemDialog.ShowDialog(_coreCtx, metaItem);
            return;
        }

        // Snapshot of the equipped items, compared afterwards with the new list to log equip and
        // unequip events.
        List<IEquippable> equipibleBefore = _coreCtx.allItemsPutOn;

        // Owned plain items and owned runic items follow the same two-step rule. First, try the
        // slot currently highlighted, when the hero class maps that GUI slot to a real slot. If
        // that fails, fall back to the hero's own slot choice when it can take the item type.
        if (metaItem.state.Has(MetaItem.State.OWNED) ) {
            var heroRef = Reference.Find<ClassHeroRef>(hero.refId);
            if (slotsContainer.highlightedSlot != ItemSlotGUI.NONE && heroRef.guiSlotToSlotMap.ContainsKey(slotsContainer.highlightedSlot)) {
                var slot = heroRef.guiSlotToSlotMap[slotsContainer.highlightedSlot];
                var res = hero.EquipItem(metaItem.item, slot, _coreCtx);
                // A result other than INVENTORY means the item was placed. This path saves,
                // refreshes, logs and returns early, so it logs only once.
                if (res != ItemSlot.INVENTORY) {
                    _coreCtx.app.saveFlags.Set(SaveManager.SaveType.Core);
                    EquipItem(metaItem);

                    LogGameAnalytics(equipibleBefore, _coreCtx.allItemsPutOn, hero.refId);
                    return;
                }

            }

            if (hero.CanEquipItem(metaItem.itemRef.typeRef)) {
                hero.EquipItem(metaItem.item, _coreCtx);
                _coreCtx.app.saveFlags.Set(SaveManager.SaveType.Core);
                EquipItem(metaItem);
            }

        } else if ( metaItem.state.Has(MetaItem.State.RUNIC) && metaItem.runicItem.state.Has(MetaRunicItem.State.OWNED)) {
            var heroRef = Reference.Find<ClassHeroRef>(hero.refId);
            var ritem = metaItem.runicItem.item;
            if (slotsContainer.highlightedSlot != ItemSlotGUI.NONE && heroRef.guiSlotToSlotMap.ContainsKey(slotsContainer.highlightedSlot)) {
                var slot = heroRef.guiSlotToSlotMap[slotsContainer.highlightedSlot];
                var res = hero.EquipItem(ritem, slot, _coreCtx);
                if (res != ItemSlot.INVENTORY) {
                    _coreCtx.app.saveFlags.Set(SaveManager.SaveType.Core);
                    EquipItem(metaItem);

                    LogGameAnalytics(equipibleBefore, _coreCtx.allItemsPutOn, hero.refId);
                    return;
                }

            }

            if (hero.CanEquipItem(ritem.GetItemTypeRef())) {
                hero.EquipItem(ritem, _coreCtx);
                _coreCtx.app.saveFlags.Set(SaveManager.SaveType.Core);
                EquipItem(metaItem);
            }
        }

        // Reached after the fallback path and also when nothing was equipped. In the second case
        // the before and after lists are diffed anyway.
        LogGameAnalytics(equipibleBefore, _coreCtx.allItemsPutOn, hero.refId);
    }

    /// <summary>
    /// Refreshes the UI after an equip: rebuilds the slots and the list, then highlights the slots
    /// the item now sits in. It also scrolls to their category, recomputes the featured plate on
    /// the store tab and updates the heroes stats button.
    /// </summary>
    private void EquipItem(MetaItem metaItem) {

        if (metaItem.state.Has(MetaItem.State.OWNED)) {
            this.slotsContainer.SetHero(this.hero, _coreCtx);
            this.itemsList.SetContent(GetListContent(_contentType), _contentType);
            var slots = EquipingSlot.AccordingSlots(metaItem.item.slot);
            this.slotsContainer.HighlightSlots(slots);

            if ( this.hero == null ) {
                return;
            }

            var heroRef = Reference.Find<ClassHeroRef>(hero.refId);
            // Requires the class map to have an entry for the first highlighted slot; unlike
            // SlotTapped, there is no default-category fallback here.
            var category = heroRef.guiSlotToCategoryMap[slots[0]];
            this.itemsList.ScrollToCategory(category);
            var fItem = _coreCtx.app.uiCtx.GetFeaturedItem();
            if ( fItem != null && _contentType == ItemsList.ContentType.STORE ) {
                MetaItem mItem = new MetaItem(new MetaItem.Profile() {
                    shopItem = fItem,
                    itemRef = Reference.Find<ItemRef>(fItem.id)
                }, _coreCtx);

                MetaItem compareItem = this.itemsList.GetCompareItem(mItem);

                featuredItemPlate.SetItem(mItem, compareItem);
            }
            _coreCtx.app.uiCtx.sharedBackground.heroesButton.UpdateHeroesStats();

        } else if (metaItem.state.Has(MetaItem.State.RUNIC) && metaItem.runicItem.state.Has(MetaRunicItem.State.OWNED)) {
            // Same refresh for runic items, with the slots taken from the runic item's own slot.
            var ritem = metaItem.runicItem.item;
            this.slotsContainer.SetHero(this.hero, _coreCtx);
            this.itemsList.SetContent(GetListContent(_contentType), _contentType);
            var slots = EquipingSlot.AccordingSlots(ritem.slot);
            this.slotsContainer.HighlightSlots(slots);

            if ( this.hero == null ) {
                return;
            }

            var heroRef = Reference.Find<ClassHeroRef>(hero.refId);
            var category = heroRef.guiSlotToCategoryMap[slots[0]];
            this.itemsList.ScrollToCategory(category);
            
            var fItem = _coreCtx.app.uiCtx.GetFeaturedItem();
            if (fItem != null && _contentType == ItemsList.ContentType.STORE)
            {
                MetaItem mItem = new MetaItem(new MetaItem.Profile()
                {
                    shopItem = fItem,
                    itemRef = Reference.Find<ItemRef>(fItem.id)
                }, _coreCtx);

                MetaItem compareItem = this.itemsList.GetCompareItem(mItem);

                featuredItemPlate.SetItem(mItem, compareItem);
            }

            _coreCtx.app.uiCtx.sharedBackground.heroesButton.UpdateHeroesStats();
        }
    }


    #endregion 

    #region Preview Panel

    /// <summary>
    /// Unequips through the item's own UnEquip, saves, refreshes the slots and clears the preview.
    /// The list is rebuilt only on the inventory tab.
    /// </summary>
    private void UnequipPreviewItem(MetaItem metaItem) {
        var equipibleBefore = _coreCtx.allItemsPutOn;

        if ( metaItem.state.Has(MetaItem.State.OWNED)) {
            metaItem.item.UnEquip();
            _coreCtx.app.saveFlags.Set(SaveManager.SaveType.Core);
            this.slotsContainer.SetHero(this.hero, _coreCtx);
            slotsContainer.itemPreview.currentItem = null;

            if (_contentType == ItemsList.ContentType.INVENTORY) {
                this.itemsList.SetContent(GetListContent(_contentType), _contentType);
            }

        } else if (metaItem.state.Has(MetaItem.State.RUNIC) && metaItem.runicItem.state.Has(MetaRunicItem.State.OWNED))
        {
            metaItem.runicItem.item.UnEquip();
            _coreCtx.app.saveFlags.Set(SaveManager.SaveType.Core);
            this.slotsContainer.SetHero(this.hero, _coreCtx);
            slotsContainer.itemPreview.currentItem = null;

            if (_contentType == ItemsList.ContentType.INVENTORY)
            {
                this.itemsList.SetContent(GetListContent(_contentType), _contentType);
            }
        }
        // The stats refresh and the analytics diff run for either kind, and also when neither
        // branch matched.
        _coreCtx.app.uiCtx.sharedBackground.heroesButton.UpdateHeroesStats();
        LogGameAnalytics(equipibleBefore, _coreCtx.allItemsPutOn, hero.refId);
    }


    /// <summary>
    /// For an upgradable item, moves the whole screen to z -1000 while the crafting dialog is up
    /// and saves the position for UpgradeFinished to restore. Non-upgradable items get an OK dialog
    /// instead.
    /// </summary>
    private void UpgradeItem(MetaItem metaItem) {
        
        if (metaItem.item.isUpgradable() ) {
            _storeScreenPos = transform.position;
            transform.position = new Vector3(0, 0, -1000);

            CraftingDialog craftDialog = CraftingDialog.ShowDialog(_coreCtx.app, metaItem.item);
            if (craftDialog != null) {
                GameAnalytics.Log_UPGRADE_WINDOW_OPEN(metaItem.item, (int)metaItem.item.upgrade);
                // The closing callback redraws only this item's row.
                craftDialog.OnDialogClosed += () => UpgradeFinished(metaItem);
            }

        } else {

            StandardDialog.ShowOkDialog(_coreCtx.app, Strings.GetString("Can't upgrade"), Strings.GetString("This is unupgradable item"));
        }
    }

    /// <summary>
    /// Preview variant of UpgradeItem: when the dialog closes, UpgradePreviewItemFinished rebuilds
    /// the whole screen instead of redrawing a single row.
    /// </summary>
    private void UpgradePreviewItem(MetaItem metaItem) {
        
        if (metaItem.item.isUpgradable() ) {
            _storeScreenPos = transform.position;
            transform.position = new Vector3(0, 0, -1000);

            var craftDialog = CraftingDialog.ShowDialog(_coreCtx.app, metaItem.item);
            if (craftDialog != null) {
                GameAnalytics.Log_UPGRADE_WINDOW_OPEN(metaItem.item, (int)metaItem.item.upgrade);
                craftDialog.OnDialogClosed += UpgradePreviewItemFinished;
            }

        } else {

            StandardDialog.ShowOkDialog(_coreCtx.app, Strings.GetString("Can't upgrade"), Strings.GetString("This is unupgradable item"));
        }
    }

    private void FusePreviewItem(MetaItem metaItem)
    {
        // Switches to the screen named Fusing and hands it this entry's runic item.
        _coreCtx.app.uiCtx.SwitchScreenTo("Fusing");
        _coreCtx.app.uiCtx.GetScreen<FusingScreen>().SetCurrentItem(metaItem.runicItem);
    }

    /// <summary>
    /// Restores the position, reads the highlighted slot before UpdateContent rebuilds the slots,
    /// reapplies that highlight afterwards and refreshes the hero stats.
    /// </summary>
    void UpgradePreviewItemFinished() {
        transform.position = _storeScreenPos;
        var slot = slotsContainer.highlightedSlot;
        UpdateContent();
        slotsContainer.HighlightSlots(slot);
        _coreCtx.app.uiCtx.sharedBackground.heroesButton.UpdateHeroesStats();
    }

    private void UpgradeFinished(MetaItem item) {
        transform.position = _storeScreenPos;
        item.uiElement.SetItem(item, itemsList.GetCompareItem(item));
    }

    #endregion

    /// <summary>
    /// Only BOX entries react. The list is rebuilt when the box dialog closes.
    /// </summary>
    private void OpenBox(MetaItem item)
    {
        if (item.state.Has(MetaItem.State.BOX))
        {
            var mBox = item.box;
            BoxDialog boxDialog = BoxDialog.ShowDialog(mBox, _coreCtx.app);
            boxDialog.OnDialogClosed += BoxCollectingFinished;

            // Opens the box once for each free purchase and collects every reward. It then zeroes
            // the counter, saves, and shows the combined rewards in one dialog. Example:
            // freePurchases 3 runs Open three times.
            if (mBox.box.freePurchases > 0)
            {
                var items = new List<ResultedReward>();
                for (int i = 0; i < mBox.box.freePurchases; i++)
                {
                    var rewards = mBox.box.Open(_coreCtx);
                    items.AddRange(rewards);
                }
                mBox.box.freePurchases = 0;
                _coreCtx.app.saveFlags.Set(SaveManager.SaveType.Core);
                var rewardDeliveredDialog = RewardDeliveredDialog.ShowDialog(_coreCtx.app, items, mBox, false);
            }
        }
    }

    private void BoxCollectingFinished()
    {
        itemsList.SetContent(GetListContent(_contentType), _contentType);
    }

    /// <summary>
    /// Builds a new list on every call. STORE gives a placeholder entry first, then the ITEMS,
    /// BOXES and RUNIC_ITEMS shop groups in that order. INVENTORY gives owned items, then boxes,
    /// then runic items, each paired with any matching shop entry.
    /// </summary>
    private List<MetaItem> GetListContent(ItemsList.ContentType contentType) {
        var res = new List<MetaItem>();

        switch (contentType) {
            case ItemsList.ContentType.STORE:
                // Placeholder whose item, ref and shop fields are all null; it is always first in
                // the store list.
                res.Add(new MetaItem(new MetaItem.Profile()
                {
                    itemRef = null,
                    shopItem = null,
                    item = null,
                }, _coreCtx));
                var itemsGroup = this._shopConfigProvider.shopConfig.groups[(int)ShopGroup.ITEMS];
                foreach (var item in itemsGroup.itemRefs)
                {
                    // Each group entry is cast to the shop-item type of its group, and its id is
                    // used to look up the definition.
                    ItemShopItem shopItem = item.item as ItemShopItem;
                    ItemRef itmRef = Reference.Find<ItemRef>(shopItem.id);

                    res.Add(new MetaItem(new MetaItem.Profile()
                    {
                        itemRef = itmRef,
                        shopItem = shopItem,
                        item = null,
                    }, _coreCtx));
                }

                var boxesGroup = this._shopConfigProvider.shopConfig.groups[(int)ShopGroup.BOXES];
                foreach (var item in boxesGroup.itemRefs)
                {
                    BoxShopItem shopItem = item.item as BoxShopItem;
                    BoxRef boxRef = Reference.Find<BoxRef>(shopItem.id);

                    Box box = null;

                    // A store box entry is tied to a real Box. The player's box with the same
                    // reference is reused; otherwise a new one is created, added to the core
                    // entities and a save is flagged. Building the list can therefore change saved
                    // state.
                    foreach (var b in _coreCtx.boxes)
                    {
                        if (b.GetReference() == boxRef)
                        {
                            box = b;
                            break;
                        }
                    }
                    if (box == null)
                    {
                        box = new Box(boxRef);
                        _coreCtx.entities.Add(box);
                        _coreCtx.app.saveFlags.Set(SaveManager.SaveType.Core);
                    }

                    MetaBox mBox = new MetaBox(new MetaBox.Profile()
                    {
                        boxRef = boxRef,
                        box = box,
                        boxShopItem = shopItem
                    });
                    res.Add(new MetaItem(new MetaItem.Profile()
                    {
                        box = mBox,
                        runicItem = null,
                    }, _coreCtx));
                }

                var itemsRunicGroup = this._shopConfigProvider.shopConfig.groups[(int)ShopGroup.RUNIC_ITEMS];
                foreach (var item in itemsRunicGroup.itemRefs)
                {
                    RunicItemShopItem shopItem = item.item as RunicItemShopItem;
                    MetaRunicItem runicItem = new MetaRunicItem(new MetaRunicItem.Profile()
                    {
                        runicItem = null,
                        shopItem = shopItem,
                        runicItemRef = Reference.Get<RunicRef>(shopItem.id)
                    }, _coreCtx);

                    res.Add(new MetaItem(new MetaItem.Profile()
                    {
                        runicItem = runicItem,
                    }, _coreCtx));
                }

                    break;

            case ItemsList.ContentType.INVENTORY:

                foreach (var item in _coreCtx.items) {
                    ItemRef itmRef = item.GetReference();

                    res.Add(new MetaItem(new MetaItem.Profile()
                    {
                        itemRef = itmRef,
                        item = item,
                        shopItem = null
                    }, _coreCtx));
                }

                foreach (var box in _coreCtx.boxes)
                {

                    MetaBox mBox = new MetaBox(new MetaBox.Profile()
                    {
                        boxRef = Reference.Get<BoxRef>(box.refId),
                        box = box,
                        boxShopItem = _coreCtx.app.uiCtx.FindShopItem<BoxShopItem>(box.refId, ShopGroup.BOXES)
                    });
                    res.Add(new MetaItem(new MetaItem.Profile()
                    {
                        box = mBox,
                        runicItem = null,
                    }, _coreCtx));
                }

                foreach (var item in _coreCtx.runicItems)
                {

                    MetaRunicItem runicItem = new MetaRunicItem(new MetaRunicItem.Profile()
                    {
                        runicItem = item,
                        shopItem = _coreCtx.app.uiCtx.FindShopItem<RunicItemShopItem>(item.refId, ShopGroup.RUNIC_ITEMS),
                        runicItemRef = item.GetReference()
                    }, _coreCtx);
                    res.Add(new MetaItem(new MetaItem.Profile()
                    {
                        runicItem = runicItem,
                        box = null,
                    }, _coreCtx));
                }
                break;
        }

        return res;
    }

    /// <summary>
    /// Takes the recommended equipped item. For a plain item, it runs the slot-tap logic on the
    /// slot the container reports for that ref id. A runic result only builds wrapper objects and
    /// selects no slot; a null result does nothing.
    /// </summary>
    public void SelectRecommendedItem()
    {
        IEquippable recomIEquippable = GenerateRecommendedItem();
        if ( recomIEquippable == null )
        {
            return;
        }
        
        if ( recomIEquippable is Item ) {
            Item recomItem = recomIEquippable as Item;
            MetaItem metaItem = new MetaItem(new MetaItem.Profile()
            {
                item = recomItem,
                itemRef = recomItem.GetReference(),
                shopItem = _coreCtx.app.uiCtx.FindShopItem<ItemShopItem>(recomItem.refId, ShopGroup.ITEMS)
            }, _coreCtx);
            SlotTapped(this.slotsContainer.GetItemSlot(recomItem.refId));
        }  else if ( recomIEquippable is RunicItem ) {
            RunicItem recomRunicItem = recomIEquippable as RunicItem;

            MetaRunicItem runicItem = new MetaRunicItem(new MetaRunicItem.Profile()
            {
                runicItem = recomRunicItem,
                runicItemRef = recomRunicItem.GetReference(),
                shopItem = _coreCtx.app.uiCtx.FindShopItem<RunicItemShopItem>(recomRunicItem.refId, ShopGroup.RUNIC_ITEMS)
            }, _coreCtx);
            MetaItem metaItem = new MetaItem(new MetaItem.Profile()
            {
                runicItem = runicItem
            }, _coreCtx);
        }
    }

    /// <summary>
    /// Chooses among the current hero's equipped items and returns null without a hero or
    /// equipment.
    /// </summary>
    private IEquippable GenerateRecommendedItem()
    {
        if ( _hero == null ) { return null; }
        var equipedItems = _coreCtx.allItemsPutOn;

        // Keeps only items owned by this hero.
        equipedItems.RemoveAll(delegate (IEquippable item) {
            return item.ownerId != this._hero.refId;
        });
        if ( equipedItems.Count == 0 ) { return null; }

        // Remembered before filtering, so it is returned when every item is a plain one that
        // cannot be upgraded.
        IEquippable maybe = equipedItems[0];

        // Drops plain items that cannot be upgraded; runic items always stay.
        equipedItems.RemoveAll(delegate (IEquippable item) {
            return item is Item? !(item as Item).CanUpgrade(_coreCtx) : false;
        });
        if (equipedItems.Count == 0) { return maybe; }

        // Sorts runic items first, runic ones by rarity and then by upgrade, highest first, and
        // plain ones by upgrade, highest first. Example: plain items at upgrade 2 and 5 plus one
        // runic item leave the runic item on top; without it, the upgrade 5 item is chosen.
        equipedItems.Sort(delegate (IEquippable item1, IEquippable item2) {
            bool runic1 = item1 is RunicItem;
            bool runic2 = item2 is RunicItem;

            if (runic1 && runic2)
            {
                RunicItem ritem1 = item1 as RunicItem;
                RunicItem ritem2 = item2 as RunicItem;
                if ((int)ritem1.rarity > (int)ritem2.rarity) { return -1; }
                if ((int)ritem1.rarity < (int)ritem2.rarity) { return 1; }
                if ((int)ritem1.upgrade > (int)ritem2.upgrade) { return -1; }
                if ((int)ritem1.upgrade < (int)ritem2.upgrade) { return 1; }
                return 0;
            }
            if (runic1 && !runic2) { return -1; }
            if (!runic1 && runic2) { return 1; }
            Item qitem1 = item1 as Item;
            Item qitem2 = item2 as Item;
            if ((int)qitem1.upgrade > (int)qitem2.upgrade) { return -1; }
            if ((int)qitem1.upgrade < (int)qitem2.upgrade) { return 1; }

            return 0;
        });

        return equipedItems[0];
    }

    /// <summary>
    /// Diffs two equipped-item lists. Items only in the before list are logged as unequipped, and
    /// items only in the after list as equipped, all for the given hero. Equal lists log nothing.
    /// </summary>
    private void LogGameAnalytics(List<IEquippable> itemsPutsOnBefore, List<IEquippable> itemsPutsOnAfter, string heroRefID)
    {
        foreach (IEquippable item in itemsPutsOnBefore)
        {
            if (!itemsPutsOnAfter.Contains(item))
            {
                GameAnalytics.Log_ITEM_UNEQUIPPED(item, heroRefID);
            }
        }

        foreach (IEquippable item in itemsPutsOnAfter)
        {
            if ( !itemsPutsOnBefore.Contains(item))
            {
                GameAnalytics.Log_ITEM_EQUIPPED(item, heroRefID);
            }
        }
    }  
}
