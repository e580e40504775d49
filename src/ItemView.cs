using UnityEngine;

/// <summary>
/// Picture of an item with its rarity background, tier and upgrade level, or a special picture
/// (question mark, star) in its place.
/// </summary>
public class ItemView : MonoBehaviour
{
    /// <summary>
    /// Pictures shown instead of an item.
    /// </summary>
    public enum SpecialContent
    {
        QUESTION,
        STAR,
    }

    public PackedSprite background;
    public SimpleSprite image;
    /// <summary>
    /// Plate with the upgrade level; shown once the item is upgraded.
    /// </summary>
    public GameObject upgradePlate;
    public SpriteText upgradeLabel;
    public PackedSprite itemTierLabel;

    private string _currentItemTextureName = string.Empty;
    private static Rect rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);

    /// <summary>
    /// The highest upgrade level the player can reach for the item with what he owns.
    /// </summary>
    public static int GetAvailableUpgradeLevel(Item item, App app)
    {
        CoreContext core = app.coreCtx;
        // What the player owns, as a price: every reagent he holds.
        CoreContext.UpgradePrice owned = new CoreContext.UpgradePrice();
        foreach (PlayerData.Currency currency in core.player.currencies)
        {
            if (currency.GetCurrencyReference() != null)
            {
                owned.AddCurrency(currency);
            }
        }

        // The steps from the item's upgrade on, as long as their summed coins and reagents are
        // covered.
        int level = item.upgrade;
        for (int upgradeTo = item.upgrade + 1; upgradeTo <= Reference.cache.upgradeRefs.Count; upgradeTo++)
        {
            CoreContext.UpgradePrice price = core.GetUpgradePrice(item.upgrade, upgradeTo, item.GetReference().rarity);
            if (price.sumSoftPrice > core.player.soft || owned < price)
            {
                break;
            }
            level = upgradeTo;
        }
        return level;
    }

    public void SetItem(Item item)
    {
        ItemRef itemRef = item.GetReference();
        SetItemParameters("Items/" + itemRef.texture, itemRef.rarity, itemRef.level, item.upgrade);
    }

    /// <summary>
    /// The owned item when there is one, else the item the entry offers at no upgrade; nothing
    /// for an entry without an item (a box, the store's placeholder).
    /// </summary>
    public void SetMetaItem(MetaItem metaItem)
    {
        if (metaItem.state.Has(MetaItem.State.RUNIC))
        {
            // Runic items are at the tier the player has unlocked.
            MetaRunicItem runicItem = metaItem.runicItem;
            int tier = metaItem.coreContext.app.uiCtx.itemUnlockedLevel;
            if (runicItem.state.Has(MetaRunicItem.State.OWNED))
            {
                ItemRef itemRef = runicItem.item.GetItemRef();
                SetItemParameters("Items/" + itemRef.texture, itemRef.rarity, tier, runicItem.item.upgrade);
            }
            else if (!runicItem.state.Has(MetaRunicItem.State.EMPTY))
            {
                ItemRef itemRef = runicItem.reference.components[0].itemRef;
                SetItemParameters("Items/" + itemRef.texture, itemRef.rarity, tier, 0);
            }
            else
            {
                ResetItem();
            }
        }
        else if (metaItem.state.Has(MetaItem.State.OWNED))
        {
            SetItem(metaItem.item);
        }
        else if (!metaItem.state.Has(MetaItem.State.EMPTY))
        {
            SetItemParameters("Items/" + metaItem.itemRef.texture, metaItem.itemRef.rarity, metaItem.itemRef.level, 0);
        }
        else
        {
            ResetItem();
        }
    }

    /// <summary>
    /// The item the reference offers, at no upgrade; a runic one at the tier the player has
    /// unlocked, in the picture of its first component.
    /// </summary>
    public void SetIItemRef(IItemRef itemRef, UIContext uiContext)
    {
        ItemRef item = itemRef.GetItemRef();
        int tier = itemRef.IsRunic() ? uiContext.itemUnlockedLevel : item.level;
        SetItemParameters("Items/" + item.texture, item.rarity, tier, 0);
    }

    /// <summary>
    /// The question mark or the star in place of an item: no tier, no upgrade.
    /// </summary>
    public void SetSpecialContent(SpecialContent content)
    {
        ReleaseTexture();
        _currentItemTextureName = "Items/" + (SpecialContent.STAR == content ? "star" : "question");
        UnityUtils.SetVisible(image.gameObject, true);
        UnityUtils.SetVisible(itemTierLabel.gameObject, false);
        UnityUtils.SetVisible(upgradePlate, false);
        image.SetTexture(Texture2DCache.GetTexture(_currentItemTextureName));
        image.SetUVs(rect);
    }

    /// <summary>
    /// Shows no item.
    /// </summary>
    public void ResetItem()
    {
        ReleaseTexture();
        UnityUtils.SetVisible(image.gameObject, false);
        UnityUtils.SetVisible(upgradePlate, false);
        UnityUtils.SetVisible(itemTierLabel.gameObject, false);
    }

    /// <summary>
    /// The background takes the rarity's colour; the plate shows the upgrade level once there is
    /// one. The texture is held until the view shows another.
    /// </summary>
    private void SetItemParameters(string textureName, ItemRarity rarity, int tier, int upgrade)
    {
        ReleaseTexture();
        _currentItemTextureName = textureName;

        UnityUtils.SetVisible(image.gameObject, true);
        UnityUtils.SetVisible(itemTierLabel.gameObject, true);
        background.Color = App.Conf().shopConfig.rarityItemsColours[(int)rarity];
        image.SetTexture(Texture2DCache.GetTexture(textureName));
        image.SetUVs(rect);
        itemTierLabel.PlayAnim(tier);

        UnityUtils.SetVisible(upgradePlate, upgrade > 0);
        upgradeLabel.Text = upgrade.ToString();
    }

    private void ReleaseTexture()
    {
        if (_currentItemTextureName != string.Empty)
        {
            Texture2DCache.ReleaseTexture(_currentItemTextureName);
            _currentItemTextureName = string.Empty;
        }
    }

    private void OnDestroy()
    {
        ReleaseTexture();
    }
}
