/*
 * Drives the fusing screen. It shows a list of the player's items, and a lab either fuses chosen
 * items into a selected runic item or evolves that item. Init passes the context to the lab and
 * the list and fills the list. SetItem picks the target runic item and subscribes to the list and
 * lab events, so no fuse handler fires before a valid item is set. Adding or removing an item
 * marks it in or out of fuse, updates the preview with the upgrade result, and rebuilds the list.
 * Fuse and evolve each check currency through a dialog, apply the upgrade, spend the currency,
 * save the core data and refresh the lab.
 */
using System.Collections.Generic;
using Zenmetor.Localization;
using UnityEngine;

public class FusingGui : MonoBehaviour
{
    public ItemsList          itemsList;
    public FusingLab          fusingLab;
    public ButtonProcessor    fuseUpButton;
    public ButtonProcessor    fuseDownButton;
    public ButtonProcessor    evoUpButton;
    public ButtonProcessor    evoDownButton;
    public GameObject         CHEAT_UI;
    private CoreContext      _coreContext;
    /// <summary>
    /// Holds the last item accepted by SetItem. It stays null until SetItem accepts an item.
    /// </summary>
    private MetaRunicItem    _currentItem;

    public void Init(CoreContext coreContext)
    {
        _coreContext = coreContext;

        // The lab gets the app's core context rather than _coreContext itself.
        fusingLab.Init(_coreContext.app.coreCtx);
        itemsList.Init(_coreContext);

        // The list is built here once. UpdateContent rebuilds it after every fuse change.
        itemsList.SetContent(GetListContent(), ItemsList.ContentType.FUSE);

        UnityUtils.SetVisible(CHEAT_UI, false);
    }

    public void Shutdown()
    {
		// The fuse slots are emptied and the progress bar is shut down before the handlers are
		// removed.
		fusingLab.itemsToFuse.Clear();
		fusingLab.itemsToFuse.progressBar.Shutdown();

        itemsList.OnItemAddToFusePressed -= Handle_AddToFuse;
        fusingLab.itemsToFuse.OnItemRemoveFromFuse -= Handle_RemoveFromFuse;
        fusingLab.itemsToFuse.OnFuseButtonPressed -= Handle_Fuse;
        fusingLab.evolutionPreview.OnEvolvePressed -= Handle_Evolve;
    }

    /// <summary>
    /// The setter goes through SetItem. Assigning null or an EMPTY item is therefore ignored, and
    /// the getter keeps returning the previous item.
    /// </summary>
    public MetaRunicItem currentItem
    {
        set
        {
            SetItem(value);
        }

        get
        {
            return _currentItem;
        }
    }

    public void SetItem(MetaRunicItem metaRunic)
    {
        // A rejected item changes nothing: the previous item, the lab content and the
        // subscriptions all stay as they were.
        if(metaRunic == null || metaRunic.state.Has(MetaRunicItem.State.EMPTY))
        {
            return;
        }
        _currentItem = metaRunic;

        fusingLab.SetItem(metaRunic);

        // These handlers are removed and added again on every accepted SetItem call, so each stays
        // attached once and Shutdown removes each of them once.
        itemsList.OnItemAddToFusePressed         -= Handle_AddToFuse;
        fusingLab.itemsToFuse.OnItemRemoveFromFuse -= Handle_RemoveFromFuse;
        fusingLab.itemsToFuse.OnFuseButtonPressed  -= Handle_Fuse;
        fusingLab.evolutionPreview.OnEvolvePressed -= Handle_Evolve;
        itemsList.OnItemAddToFusePressed         += Handle_AddToFuse;
        fusingLab.itemsToFuse.OnItemRemoveFromFuse += Handle_RemoveFromFuse;
        fusingLab.itemsToFuse.OnFuseButtonPressed  += Handle_Fuse;
        fusingLab.evolutionPreview.OnEvolvePressed += Handle_Evolve;
    }

    public void UpdateContent()
    {
        itemsList.SetContent(GetListContent(), ItemsList.ContentType.FUSE);
    }

    private List<MetaItem> GetListContent()
    {
        // Builds one MetaItem per entry in _coreContext.items. Each one is paired with its ITEMS
        // shop entry and a runic item made from a default profile. If there are no items, the
        // result is an empty list.
        var res = new List<MetaItem>();
        foreach (var item in _coreContext.items)
        {
            var itemRef         = item.GetReference();
            var profile         = new MetaItem.Profile();
            profile.itemRef     = itemRef;
            profile.item        = item;
            profile.shopItem    = _coreContext.app.uiCtx.FindShopItem<ItemShopItem>(itemRef.id, ShopGroup.ITEMS);
            profile.runicItem   = new MetaRunicItem(default(MetaRunicItem.Profile), _coreContext);
            res.Add(new MetaItem(profile, _coreContext));
        }
        return res;
    }
    #region METHODS but slots
    private void Handle_AddToFuse(MetaItem metaItem)
    {
        // While the owned target item is ready to evolve, adding fuse material is refused with a
        // dialog, and the list is not rebuilt.
        if (currentItem != null && currentItem.state.Has(MetaRunicItem.State.OWNED) && currentItem.item.ReadyToEvolve())
        {
            StandardDialog.ShowOkDialog(_coreContext.app,
                Strings.GetString("IDS_CANT_ADD_FUSE_WHILE_EVOLVE_TITLE"),
                Strings.GetString("IDS_CANT_ADD_FUSE_WHILE_EVOLVE_BODY")
                );
            return;
        }

        var upgradeResult = fusingLab.itemsToFuse.AddItem(metaItem);

        // A null result from AddItem means the item was not taken into the slots, so it is not
        // marked as in fuse. The list is rebuilt in either case.
        if (upgradeResult != null)
        {
            metaItem.item.SetInFuse(true);
            fusingLab.UpdateItem(currentItem, upgradeResult);
        }
        UpdateContent();
    }

    private void Handle_RemoveFromFuse(MetaItem metaItem, RunicItem.UpgradeResult upgradeResult)
    {
        metaItem.item.SetInFuse(false);
        fusingLab.UpdateItem(currentItem, upgradeResult);
        UpdateContent();
    }

    private void Handle_Fuse(MetaRunicItem metaRunic)
    {
        var items = fusingLab.itemsToFuse.GetItemsInFuse();
        // XP is summed over every item in the slots. The rune cost is ceil(xp × coefficient): 250
        // XP at 0.13 gives 32.5, which becomes 33 runes.
        int itemXp = 0;

        foreach (var m in items)
            itemXp += ItemStateCalculator.GetItemXp(m.item);
       

        // Get cost
        float costFloat = itemXp * _coreContext.app.uiCtx.GetConfigItem().xpToRunesCoeficient;
        int cost = Mathf.CeilToInt(costFloat);
        PlayerData playerData = _coreContext.player;

        if (StandardDialog.CanSpendCurrencyDialog(_coreContext.app, cost, "currency_rune"))
        {
            // The callback is subscribed before ApplyXp starts the animation, and it removes
            // itself when it runs.
            fusingLab.itemsToFuse.progressBar.OnAnimationFinished += Handle_ApplyXpAnimationFinished;
            fusingLab.itemsToFuse.progressBar.ApplyXp();

            RunicItem.UpgradeResult upgradeResult = metaRunic.item.GetUpgradeResult(_coreContext, itemXp);
            playerData.AddCurrency(-cost, "currency_rune");
            // The upgrade level is read before the result is applied, so the analytics delta below
            // is new level minus old. For example, 4 − 2 gives 2.
            int prevUpgrade = (int)metaRunic.item.upgrade;
            metaRunic.item.ApplyUpgradeResult(upgradeResult, _coreContext);

            // Each consumed item is logged, removed from the entities and unlinked from its
            // MetaItem before the save. The saved data therefore no longer contains the consumed
            // items.
            var itemsForFuse = fusingLab.itemsToFuse.GetItemsInFuse();
            foreach (MetaItem metaItem in itemsForFuse)
            {
                GameAnalytics.Log_FUSION_ITEM_CONSUMED((int)metaItem.item.GetReference().rarity, (int)metaItem.item.upgrade, metaRunic.item.GetReference().id, metaItem.item.GetReference().id, ItemStateCalculator.GetItemXp(metaItem.item));

                _coreContext.entities.Remove<Item>(metaItem.item);
                metaItem.item = null;
            }
            _coreContext.app.Save(SaveManager.SaveType.Core);

            // After the save, the slots are emptied and both previews are refreshed to show the
            // upgraded item.
            fusingLab.itemsToFuse.Clear();
            GameAnalytics.Log_RUNIC_FUSION((int)metaRunic.item.rarity, (int)metaRunic.item.upgrade,
                metaRunic.item.GetReference().id, cost, itemXp, (int)metaRunic.item.upgrade-prevUpgrade, itemsForFuse);
            fusingLab.itemPreview.SetItem(_currentItem);
            fusingLab.evolutionPreview.SetItem(_currentItem, _coreContext);
        }
    }

    private void Handle_ApplyXpAnimationFinished()
    {
        fusingLab.itemsToFuse.progressBar.OnAnimationFinished -= Handle_ApplyXpAnimationFinished;
        // Once the XP animation ends, the slots are set up again for the current item, which now
        // reflects the applied upgrade.
        fusingLab.itemsToFuse.SetItem(_currentItem);
		UpdateContent();
    }

    private void Handle_Evolve(MetaRunicItem metaRunic)
    {
        // Passing 0 XP gives the result of evolving with nothing added. The cost in evolution
        // currency is taken from this result.
        RunicItem.UpgradeResult upgradeResult = metaRunic.item.GetUpgradeResult(_coreContext, 0);

        if (StandardDialog.CanSpendCurrencyDialog(_coreContext.app, upgradeResult.costEvolutionCurrencies, "currency_evolution"))
        {
            // The upgrade is applied before the currency is deducted and the data is saved. The
            // lab and list are refreshed before the reward dialog opens.
            metaRunic.item.ApplyUpgradeResult(upgradeResult, _coreContext);
            _coreContext.player.AddCurrency(-upgradeResult.costEvolutionCurrencies, "currency_evolution");
            _coreContext.app.Save(SaveManager.SaveType.Core);
            GameAnalytics.Log_RUNIC_EVOLUTION((int)metaRunic.item.rarity, _coreContext.app.uiCtx.itemUnlockedLevel, metaRunic.item.GetReference().id, upgradeResult.costEvolutionCurrencies);
            fusingLab.itemsToFuse.Clear();
            fusingLab.SetItem(metaRunic);
            UpdateContent();
            ItemDeliveringDialog.ShowDialog(_coreContext.app,
                _currentItem,
                Strings.GetString("IDS_EVOLUTION_READY_POPUP_TITLE"),
                Strings.GetString("IDS_EVOLUTION_READY_POPUP_BUTTON_TITLE"),
				Strings.GetString("IDS_EVOLUTION_READY_POPUP_ADDITIONAL")
                );
        }
    }
    #endregion
}
