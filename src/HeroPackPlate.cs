using System;
using UnityEngine;
using Zenmetor.Localization;

/// <summary>
/// One hero pack on the hero packs screen: the level the hero comes at, the price in its
/// currency (and the price before the sale with the sale badge while on sale) and the buy button.
/// </summary>
public class HeroPackPlate : MonoBehaviour
{
    public SpriteText levelLabel;
    public SpriteText priceLabel;
    public SpriteText oldPriceLabel;
    public GameObject hardIcon;
    public GameObject softIcon;
    public SaleBadge saleBadge;
    public ButtonProcessor buyButton;

    public event Action<HeroPackShopItem> OnBuyPressed;

    private HeroPackShopItem _pack;

    public void SetContent(UIContext context, HeroPackShopItem pack, bool canBuy)
    {
        _pack = pack;
        HeroPackRef packRef = Reference.Get<HeroPackRef>(pack.id);

        levelLabel.Text = Strings.GetStringFormat("Level {0}", context.app.coreCtx.GetLevelForPack(packRef));
        priceLabel.Text = LocalizationUtils.SplitNumericDigits(pack.Price(context));
        UnityUtils.SetVisible(hardIcon, pack.currency == "hard");
        UnityUtils.SetVisible(softIcon, pack.currency != "hard");

        UnityUtils.SetVisible(oldPriceLabel.gameObject, pack.OnSale());
        if (pack.OnSale())
        {
            oldPriceLabel.Text = LocalizationUtils.SplitNumericDigits(pack.OldPrice(context));
        }
        saleBadge.SetHeroPackContent(pack.OnSale() ? pack : null, context);

        UnityUtils.SetVisible(buyButton.gameObject, canBuy);
    }

    private void Awake()
    {
        buyButton.OnButtonPressed += Handle_BuyButtonPressed;
    }

    private void Handle_BuyButtonPressed()
    {
        LangUtils.InvokeEvent(OnBuyPressed, _pack);
    }

    private void OnDestroy()
    {
        OnBuyPressed = null;
    }
}
