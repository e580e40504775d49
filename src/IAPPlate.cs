using System;
using UnityEngine;

/// <summary>
/// Plate of one in-app purchase pack in the currency store: its picture, amount and price, and
/// a buy button that raises BuyPressed with the pack. A locked plate takes no taps.
/// </summary>
public class IAPPlate : MonoBehaviour
{
    public event Action<CurrencyShopItem> BuyPressed;

    public ButtonProcessor buyButton;

    private CurrencyShopItem _shopItem;
    private bool _locked;

    public void SetContent(CurrencyShopItem shopItem)
    {
        _shopItem = shopItem;
    }

    /// <summary>
    /// An empty plate holds no pack, so its buy button raises nothing.
    /// </summary>
    public void ClearContent()
    {
        _shopItem = null;
    }

    public void Lock()
    {
        _locked = true;
    }

    public void Unlock()
    {
        _locked = false;
    }

    void Awake()
    {
        buyButton.OnButtonPressed += Handle_BuyButtonPressed;
    }

    private void Handle_BuyButtonPressed()
    {
        if (!_locked && _shopItem != null)
        {
            LangUtils.InvokeEvent(BuyPressed, _shopItem);
        }
    }
}
