using System;
using UnityEngine;
using Zenmetor.Localization;

/// <summary>
/// Row of the inventory and store list: an item with its price and the buttons for what can be
/// done with it, each raising its event with the row's item.
/// </summary>
public class ItemStoreElement : MonoBehaviour
{
    /// <summary>
    /// Placeholders of the row's buttons.
    /// </summary>
    [Serializable]
    public class ButtonsPlate
    {
        /// <summary>
        /// Selling an owned item.
        /// </summary>
        public GameObject topButtonPlaceholder;
        /// <summary>
        /// Upgrading an owned item.
        /// </summary>
        public GameObject middleButtonPlaceholder;
        /// <summary>
        /// The main action on the entry (equip, buy, open, put into or take out of the fuse).
        /// </summary>
        public GameObject bottomButtonPlaceholder;
    }

    public event Action<MetaItem> SellButtonPressed;
    public event Action<MetaItem> EquipButtonPressed;
    public event Action<MetaItem> BuyButtonPressed;
    public event Action<MetaItem> UpgradeButtonPressed;
    public event Action<MetaItem> UnequipButtonPressed;
    public event Action<MetaItem> ItemButtonPressed;
    public event Action<MetaItem> OpenBoxButtonPressed;
    public event Action<MetaItem> AddToFusePressed;
    public event Action<MetaItem> RemoveFromeFusePressed;

    public ButtonsPlate buttonsPlate;

    /// <summary>
    /// Where the item's picture goes; a tap on the picture button raises ItemButtonPressed.
    /// </summary>
    public Transform itemViewPlaceholder;
    public ButtonProcessor pictureButton;
    public SpriteText nameText;
    public ItemDescriptionLabel descriptionLabel;
    /// <summary>
    /// The store price of an entry the player can buy; empty otherwise.
    /// </summary>
    public SpriteText priceText;

    private MetaItem _metaItem;
    private ItemView _itemView;
    private CustomButton _topButton;
    private CustomButton _middleButton;
    private CustomButton _bottomButton;

    /// <summary>
    /// Shows the item, compared with the one the hero wears in its slot (may be null).
    /// </summary>
    public void SetItem(MetaItem metaItem, MetaItem compareItem = null)
    {
        _metaItem = metaItem;
        priceText.Text = string.Empty;
        SetButton(_topButton, null, null);
        SetButton(_middleButton, null, null);
        SetButton(_bottomButton, null, null);

        if (metaItem.state.Has(MetaItem.State.RUNIC) && metaItem.runicItem.reference == null && metaItem.item != null)
        {
            // The fusing list's entries are owned items under an empty runic part: the item goes
            // into the fuse, or comes out of it again.
            ItemProperties properties = new ItemProperties(metaItem.item, metaItem.coreContext);
            _itemView.SetItem(metaItem.item);
            nameText.Text = properties.GetFullItemNameLocalized(false);
            descriptionLabel.SetItem(properties);
            bool inFuse = metaItem.item.IsInFuse();
            SetButton(_bottomButton, inFuse ? "remove" : "add", inFuse ? "Remove" : "Add");
            return;
        }

        _itemView.SetMetaItem(metaItem);

        if (metaItem.state.Has(MetaItem.State.BOX))
        {
            // A box row opens the box: the store's for its price, the inventory's for free.
            nameText.Text = metaItem.box.boxRef.name;
            descriptionLabel.SetText(string.Empty);
            if (metaItem.box.boxShopItem != null && metaItem.box.box.freePurchases == 0)
            {
                priceText.Text = metaItem.box.boxShopItem.price.ToString();
            }
            SetButton(_bottomButton, "open", "Open");
            return;
        }

        if (metaItem.state.Has(MetaItem.State.EMPTY))
        {
            // The store's placeholder row shows nothing.
            nameText.Text = string.Empty;
            descriptionLabel.SetText(string.Empty);
            return;
        }

        nameText.Text = metaItem.itemProperties.GetFullItemNameLocalized(false);
        descriptionLabel.SetItem(metaItem.itemProperties, compareItem == null || compareItem.state.Has(MetaItem.State.EMPTY) ? null : compareItem.itemProperties);

        bool runic = metaItem.state.Has(MetaItem.State.RUNIC);
        if (metaItem.state.Has(MetaItem.State.OWNED) || (runic && metaItem.runicItem.state.Has(MetaRunicItem.State.OWNED)))
        {
            // An owned item is worn (a worn one comes off); a plain one is also upgraded or sold.
            bool putOn = metaItem.iequipable.slot != ItemSlot.INVENTORY;
            SetButton(_bottomButton, putOn ? "unequip" : "equip", putOn ? "Unequip" : "Equip");
            if (!runic)
            {
                SetButton(_middleButton, "upgrade", "Upgrade");
                SetButton(_topButton, "sell", "Sell");
            }
        }
        else if (metaItem.state.Has(MetaItem.State.INSHOP) || (runic && metaItem.runicItem.state.Has(MetaRunicItem.State.INSHOP)))
        {
            priceText.Text = (runic ? metaItem.runicItem.shopItem.price : metaItem.shopItem.price).ToString();
            SetButton(_bottomButton, "buy", "Buy");
        }
    }

    /// <summary>
    /// Drags on the row's buttons move this list.
    /// </summary>
    public void SetScrollList(IUIObject scrollList)
    {
        foreach (ButtonProcessor button in GetComponentsInChildren<ButtonProcessor>())
        {
            button.SetScrollList(scrollList);
        }
    }

    private void Awake()
    {
        _itemView = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "ItemView").GetComponent<ItemView>();
        _itemView.transform.parent = itemViewPlaceholder;
        _itemView.transform.localPosition = Vector3.zero;

        _topButton = CustomButton.CreateButton(CustomButton.Size.small, CustomButton.Colour.RED, string.Empty, string.Empty, buttonsPlate.topButtonPlaceholder.transform);
        _middleButton = CustomButton.CreateButton(CustomButton.Size.small, CustomButton.Colour.SEA, string.Empty, string.Empty, buttonsPlate.middleButtonPlaceholder.transform);
        _bottomButton = CustomButton.CreateButton(CustomButton.Size.small, CustomButton.Colour.GREEN, string.Empty, string.Empty, buttonsPlate.bottomButtonPlaceholder.transform);
        _topButton.OnIdButtonPressed += Handle_ButtonPressed;
        _middleButton.OnIdButtonPressed += Handle_ButtonPressed;
        _bottomButton.OnIdButtonPressed += Handle_ButtonPressed;
        pictureButton.OnButtonPressed += Handle_PicturePressed;
    }

    /// <summary>
    /// Shows the button with the action's id and title, or hides it for a null id.
    /// </summary>
    private static void SetButton(CustomButton button, string id, string title)
    {
        UnityUtils.SetVisible(button.gameObject, id != null);
        if (id != null)
        {
            button.id = id;
            button.SetText(Strings.GetString(title));
        }
    }

    private void Handle_ButtonPressed(string id)
    {
        switch (id)
        {
        case "equip":
            LangUtils.InvokeEvent(EquipButtonPressed, _metaItem);
            break;
        case "unequip":
            LangUtils.InvokeEvent(UnequipButtonPressed, _metaItem);
            break;
        case "sell":
            LangUtils.InvokeEvent(SellButtonPressed, _metaItem);
            break;
        case "upgrade":
            LangUtils.InvokeEvent(UpgradeButtonPressed, _metaItem);
            break;
        case "buy":
            LangUtils.InvokeEvent(BuyButtonPressed, _metaItem);
            break;
        case "open":
            LangUtils.InvokeEvent(OpenBoxButtonPressed, _metaItem);
            break;
        case "add":
            LangUtils.InvokeEvent(AddToFusePressed, _metaItem);
            break;
        case "remove":
            LangUtils.InvokeEvent(RemoveFromeFusePressed, _metaItem);
            break;
        }
    }

    private void Handle_PicturePressed()
    {
        LangUtils.InvokeEvent(ItemButtonPressed, _metaItem);
    }
}
