/*
 * Shows a dialog listing every hero class that can use an item, with one row per class. ShowDialog
 * opens the prefab through the base class, then Initialize fills it. Each row is created from a
 * prefab, placed in heroesList and wired to the two handlers here. A row without an owned hero
 * leads to the Packs screen. A row with an owned hero equips the stored item on that hero and
 * opens Inventory. Both paths close the dialog afterwards.
 */
using UnityEngine;

public class NotApplicableItemDialog : AbstractClosableButtonsDialog
{
    /// <summary>
    /// The message text.
    /// </summary>
    public SpriteText messageText;
    public UISpritesAlligner heroesList;

    private MetaItem _item;

    protected override string GetPrefabName()
    {
        return "NotApplicableItemDialog";
    }

    public static NotApplicableItemDialog ShowDialog(CoreContext ctx, MetaItem item)
    {
        var dialog = ShowDialog(ctx.app, "NotApplicableItemDialog") as NotApplicableItemDialog;
        dialog.Initialize(ctx, item);
        return dialog;
    }

    private void Initialize(CoreContext ctx, MetaItem item)
    {
        var list = ItemStateCalculator.GetAllApplyableHeroesRefs(item.iequipable.GetItemTypeRef() /* rarity not used for now! */);
        var heroes = ctx.heroes.Get();

        // Stored for OnEquipHeroPressed, which equips this item after the rows are already built.
        _item = item;
        
        foreach (var heroRef in list)
        {
            // Owned heroes are matched by reference id; Find yields null when the class is not
            // owned, and SetContent then gives the row a hire button.
            var hero = heroes.Find(delegate (Hero h) { return h.GetReference().id == heroRef.id; });

            var prefab = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "Dialogs/NotApplicableItemDialogItem");
            
            heroesList.AddObject(prefab);
            
            var comp = prefab.GetComponent<NotApplicableItemDialogItem>();
            comp.SetContent(heroRef, hero);
            
            comp.OnBuyPressed+=OnBuyHeroPressed;
            comp.OnEquipPressed += OnEquipHeroPressed;
        }
        messageText.Text = string.Format(
               Zenmetor.Localization.Strings.GetString("IDS_NOT_APPLICABLE_ITEM_DIALOG_MESSAGE"),
              ItemStateCalculator.GetEZColorCode(_app, item.rarity),
              item.itemProperties.GetFullItemNameLocalized(false)
              );
    }

    void OnBuyHeroPressed(NotApplicableItemDialogItem item)
    {
        _app.uiCtx.SwitchScreenTo("Packs");
        var scr = _app.uiCtx.GetScreen("Packs") as HeroPackScreen;
       
        var config = _app.uiCtx.shopConfig.groups[0]; /* first group in shop is heroes */

        HeroShopItem itemToShow = null;
        foreach (var st in config.itemRefs)
        {
            HeroShopItem shopItm = st.item as HeroShopItem;
            // Shop ids are compared with the row's class id, because hire rows keep no hero.
            if (shopItm.id == item.GetClassRef().id)
            {
                itemToShow = shopItm;
                break;
            }
        }

        if (itemToShow != null)
        {
            if (itemToShow.visibility != HeroShopItem.Visibility.OUT_OF_STORE)
            {
                // Heroes whose visibility is anything other than STORE open for information only;
                // an OUT_OF_STORE hero leaves the Packs screen without a selected hero.
                var infoOnly = itemToShow.visibility != HeroShopItem.Visibility.STORE;
                scr.SetCurrentHero(item.GetClassRef().id, infoOnly);
            }
        }

        CloseDialog();
    }

    void OnEquipHeroPressed(NotApplicableItemDialogItem dialogItem)
    {
        
        dialogItem.GetHero().EquipItem(_item.iequipable, _app.coreCtx);
        _app.uiCtx.SwitchScreenTo("Inventory");
        _app.uiCtx.currentHero = dialogItem.GetHero();
        
        _app.saveFlags.Set(SaveManager.SaveType.Core);
        
        CloseDialog();
    }
}
