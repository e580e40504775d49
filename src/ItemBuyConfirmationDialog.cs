/*
 * Asks the player to confirm buying an item, showing its name tinted by rarity and its price
 * beside the matching currency icon. When the "buy" button is pressed it raises both purchase
 * events. Runic items take their currency and price from the runic shop entry instead of the
 * item's own.
 */
using System;
using UnityEngine;

public class ItemBuyConfirmationDialog : AbstractButtonsDialog
{
    public SpriteText mainText;
    public SpriteText quantityText;
    public GameObject hcSymbol;
    public GameObject scSymbol;

    public event Action OnPurchaseConfirmed;
    public event Action<MetaItem> OnItemPurchaseConfirmed;
    
    private MetaItem _metaItem;
    
    protected override string GetPrefabName()
    {
        return "ItemBuyConfirmationDialog";
    }
    
    public static ItemBuyConfirmationDialog ShowDialog(App app, MetaItem metaItem)
    {
        ItemBuyConfirmationDialog dlg = AbstractDialog.ShowDialog(app, "ItemBuyConfirmationDialog") as ItemBuyConfirmationDialog;
        dlg.Initialize(metaItem);
        return dlg;
    }
    
    private void Initialize(MetaItem metaItem)
    {
        _metaItem = metaItem;
        
        Color color = _app.conf.shopConfig.rarityTextColors[(int)metaItem.iitemRef.GetItemRef().rarity];
        // InvariantCulture keeps the decimal point a dot, so a color of (1, 0.5, 0) becomes
        // "RGBA(1,0.5,0,1)" and no decimal comma can clash with the tag's separators.
        string tagColor = string.Format(System.Globalization.CultureInfo.InvariantCulture, "RGBA({0},{1},{2},1)", color.r, color.g, color.b);
        mainText.Text = Zenmetor.Localization.Strings.GetStringFormat("IDS_ITEM_BUY_CONFIRMATION_DIALOG", tagColor, metaItem.iitemRef.GetItemRef().name);
        // A currency other than "hard" or "soft" hides both icons.
        UnityUtils.SetVisible(hcSymbol, (metaItem.state.Has(MetaItem.State.RUNIC) ? metaItem.runicItem.shopItem.currency : metaItem.shopItem.currency) == "hard");
        UnityUtils.SetVisible(scSymbol, (metaItem.state.Has(MetaItem.State.RUNIC) ? metaItem.runicItem.shopItem.currency : metaItem.shopItem.currency) == "soft");
        quantityText.Text = (metaItem.state.Has(MetaItem.State.RUNIC) ? metaItem.runicItem.shopItem.price : metaItem.shopItem.price).ToString();
        
        ButtonPressed += new Action<string>(Handle_ButtonPressed);
    }
    
    void Handle_ButtonPressed (string buttonID)
    {
        if( buttonID == "buy" )
        {
            // Only "buy" raises the events, the parameterless one first; any other button id
            // raises neither.
            LangUtils.InvokeEvent( OnPurchaseConfirmed );
            LangUtils.InvokeEvent<MetaItem>( OnItemPurchaseConfirmed, _metaItem);
        }
    }
}
