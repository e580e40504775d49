using System;
using System.Xml.Serialization;
using Zenmetor.Localization;
using Zenmetor.RuntimeDataProtection;
/// <summary>
/// Item of the currency shop.
/// </summary>
[XmlType("currencyItem")]
public class CurrencyShopItem : IAPShopConfigItem
{
    #region Xml serialized
    /// <summary>
    /// Quantity of currency receiving by the player.
    /// </summary>
    [XmlAttribute("number")]
    public int number = default(int);

    /// <summary>
    /// Quantity of currency receiving by the player on discount.
    /// </summary>
    [XmlAttribute("discountQuantity")]
    public int discountQuantity
    {
        get
        {
            return _discountQuantity;
        }
        set
        {
            _discountQuantity = value;
        }
    }

    /// <summary>
    /// Paid (real) currency.
    /// </summary>
    [XmlAttribute("currency")]
    public string currency
    {
        get
        {
            return _currency;
        }
        set
        {
            _currency = value;
        }
    }

    /// <summary>
    /// IAP reward Id (stars or hards).
    /// </summary>
    [XmlAttribute("IAPRewardId")]
    public string IAPRewardId
    {
        get
        {
            return _IAPRewardId;
        }
        set
        {
            _IAPRewardId = value;
        }
    }

    /// <summary>
    /// Recommended item performing in the shop with highlighted colors.
    /// </summary>
    [XmlAttribute("recommended")]
    public bool recommended = default(bool);

    /// <summary>
    /// Quantity receiving by the player.
    /// </summary>
    [XmlAttribute("quantity")]
    public int quantity
    {
        get
        {
            return _quantity;
        }
        set
        {
            _quantity = value;
        }
    }

    /// <summary>
    /// Item enabling.
    /// </summary>
    [XmlAttribute("enabled")]
    public bool enabled
    {
        get
        {
            return _enabled;
        }
        set
        {
            _enabled = value;
        }
    }

    #endregion

    /// <summary>
    /// Item delivering event.
    /// </summary>
    public event Action Delivered;

    /// <summary>
    /// Backing fields are Encrypted wrappers so the values are not held as plain memory; the public
    /// properties only convert to and from them.
    /// </summary>
    private Encrypted<string> _currency = default(Encrypted<string>);

    private Encrypted<string> _IAPRewardId = default(Encrypted<string>);

    private Encrypted<int> _quantity = default(int);

    private Encrypted<int> _discountQuantity = default(int);

    /// <summary>
    /// -1 marks "no previous value" until Override copies a quantity in from an earlier config.
    /// </summary>
    private Encrypted<int> _oldQuantity = -1;

    private Encrypted<int> _oldDiscountQuantity = -1;

    private Encrypted<bool> _enabled = default(bool);

    #region Generator

    /// <summary>
    /// Overrides properties with the param receiving.
    /// </summary>
    public override void Override(ShopConfigItem dest)
    {
        base.Override(dest);
        // Assumes dest is a CurrencyShopItem; any other type gives null here and the next line
        // throws.
        CurrencyShopItem destin = dest as CurrencyShopItem;
        destin.number = number;
        destin.recommended = recommended;
        // The old value must be saved before the new one is written, otherwise Sale() would
        // compare the new quantity with itself and always return 0.
        destin._oldQuantity = destin._quantity;
        destin._quantity = _quantity;
        destin._oldDiscountQuantity = destin._discountQuantity;
        destin._discountQuantity = _discountQuantity;
        destin._currency = _currency;
        destin._IAPRewardId = _IAPRewardId;
        destin._enabled = _enabled;
    }

    /// <summary>
    /// Clonates the item.
    /// </summary>
    /// <returns>The cloned item.</returns>
    public override ShopConfigItem Clone()
    {
        CurrencyShopItem item = new CurrencyShopItem();
        Override(item);
        // iTunesHash is copied here rather than in Override, so overriding an existing item keeps
        // that item's own hash.
        item.iTunesHash = iTunesHash;
        return item;
    }

    #endregion

    /// <summary>
    /// Delivers bought currency to the player account.
    /// </summary>
    public override void Deliver()
    {
        LangUtils.InvokeEvent(Delivered);
    }

    /// <summary>
    /// Shop item quantity: discount or regular.
    /// </summary>
    /// <returns>The item quantity.</returns>
    public int Quantity()
    {
        // The larger of the two quantities wins, so a discount quantity only takes effect when it
        // exceeds the regular one.
        if (_discountQuantity > _quantity)
            return _discountQuantity;
        else
            return _quantity;
    }

    private int OldQuantity()
    {
        if (_oldDiscountQuantity > _oldQuantity)
            return _oldDiscountQuantity;
        else
            return _oldQuantity;
    }

    /// <summary>
    /// Currency which is bought for.
    /// </summary>
    /// <returns>The currency.</returns>
    public string Currency()
    {
        return _currency;
    }

    /// <summary>
    /// Sale percentage of the item.
    /// </summary>
    /// <returns>The sale percentage, or 0 if the item is not on sale.</returns>
    public int Sale()
    {
        if (OnSale())
        {
            // OldQuantity is -1 with no previous config and 0 on a clone; neither gives a sale
            // percentage.
            if (OldQuantity() > 0 && Quantity() > OldQuantity())
            {
                float nValue = (float)Quantity();
                float oValue = (float)OldQuantity();
                // Example: new 120, old 100 gives (120-100)*100/100 = 20 percent; the cast
                // truncates, so 20.9 becomes 20.
                return (int)((nValue - oValue) * 100 / oValue);
            }
            return 0;
        }
        return 0;
    }

    /// <summary>
    /// Does favorite item is on sale.
    /// </summary>
    /// <returns><c>true</c>, if item is on sale, <c>false</c> otherwise.</returns>
    public bool OnSale()
    {
        // A null defaultIsOnSale counts as not on sale.
        return defaultIsOnSale.HasValue ? defaultIsOnSale.Value : false;
    }

    /// <summary>
    /// Discount value of the item.
    /// </summary>
    /// <returns>The discount value.</returns>
    public int Discount()
    {
        if (_discountQuantity <= _quantity)
        {
            return 0;
        }
        // Example: regular 100, discount 150 gives 50 percent. The guard above keeps this from
        // dividing when the discount is not larger, but a zero or negative _quantity with a larger
        // discount still reaches the division.
        return (int)(((_discountQuantity - _quantity) * 100f) / _quantity);
    }
}
