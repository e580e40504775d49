/*
 * Shows one currency the player needs, as held/needed, and offers to buy the matching reagent shop
 * item when the player is short. SetContent finds the currency reference and the reagent item with
 * the same id, then sets texts, colours and visibility from whether the player has enough. A buy
 * press raises an attempt event and asks StandardDialog.CanBuyDialog. If that allows the purchase,
 * the press adds currency, flags a core save, flashes the image, re-runs SetContent and raises the
 * purchased event. Update drives the flash each frame.
 */
using System;
using UnityEngine;
using Zenmetor.Localization;

/// <summary>
/// View for the currency which can be recruited for a bought.
/// </summary>
public class CurrencyView : MonoBehaviour
{
    public Transform blocker;
    public PackedSprite backgroundSprite;
    public SlicedSprite selectionSprite;
    public ButtonProcessor buyButton;
    public SpriteText buyButtonText;
    public TextScale buyButtonScale;
    public SpriteText counterText;
    public SpriteText priceText;
    public PackedSprite cracksSprite;
    public SimpleSprite currencyImage;
    public UIAnimationCurves notEnoughAnimation;
    public UIAnimationCurves upgradeAnimation;
    public UIAnimationCurves upgradeRotation;
    public GameObject priceBackground;

    private App _app;
    private TintColorFlash _flash = new TintColorFlash();
    private bool _enough = false;
    /// <summary>
    /// Tint colours go into the shader's _TintColor; the all-zero colour is the enabled, untinted
    /// state.
    /// </summary>
    private static Color disabledColour = new Color(-0.2f,-0.2f,-0.2f,0);
    private static Color enabledColour = new Color(0,0,0,0);
    private static Color enableTextColour = new Color(1,1,1,1);
    private static Color disableTextColour = new Color(0.6f,0.6f,0.6f,1);
    private CurrencyRef _currencyRef;
    /// <summary>
    /// Found by id in SetContent and read for price, multiplier, currency and id when buying.
    /// </summary>
    private ReagentShopItem _reagentItem;
    private PlayerData.Currency _currency;
    /// <summary>
    /// Copied from the currency's amount on every SetContent call.
    /// </summary>
    private int _needed;

    /// <summary>
    /// Event that occurs when there is an attempt by user to buy currency.
    /// </summary>
    public event Action<PlayerData.Currency, int> OnCurrencyPurchaseAttempt;

    /// <summary>
    /// Event that occurs after currency has been purchased.
    /// </summary>
    public event Action<PlayerData.Currency, int> OnCurrencyPurchased;

    private void Awake()
    {
        buyButton.OnButtonPressed += OnBuyButtonPressed;
    }

    /// <summary>
    /// Sets content (currency info) for the view.
    /// </summary>
    /// <param name="app">Application.</param>
    /// <param name="currency">Currency.</param>
    public void SetContent(App app, PlayerData.Currency currency)
    {
        _app = app;
        _currencyRef = Reference.Find<CurrencyRef>(currency.refId);
        ShopConfigGroup group = _app.uiCtx.shopConfig.groups[ShopConfig.REAGENT_INDEX];
        // The first item whose id matches the currency reference wins. If none matches,
        // _reagentItem keeps whatever it held before.
        foreach (ShopConfigGroup.Reference itemRef in group.itemRefs)
        {
            ReagentShopItem item = itemRef.item as ReagentShopItem;
            if (item.id == _currencyRef.id)
            {
                _reagentItem = item;
                break;
            }
        }
        _currency = currency;
        _needed = currency.amount;
        int playerCurrency = _app.coreCtx.player.GetCurrency(_currencyRef.id); // from player's currency account
        // Currency image
        Texture2D t = AssetBundlesUtils.CheckLoadAndInstantiateTexture(App.uiTexturesPath + "Currency/" + _currencyRef.texture);
        currencyImage.SetTexture(t);
        currencyImage.SetUVs(new Rect(0, 0, 1, 1));
        // Background color
        if (App.IsInitialized())
            backgroundSprite.Color = App.Conf().shopConfig.rarityItemsColours[(int)_currencyRef.rarity];
        else
            backgroundSprite.Color = Color.magenta;
        // Example: the player holds 3 and needs 5, so _enough is false, the counter reads "3/5" in
        // red and the price panel appears.
        _enough = (playerCurrency >= _needed);
        counterText.Text = playerCurrency + "/" + _needed;
        if (_enough)
        {
            priceBackground.SetVisible(false);
        }
        else
        {
            priceBackground.SetVisible(true);
            // Resets the button to its enabled tint and text colours each time the short state is
            // shown.
            buyButton.renderer.material.SetColor("_TintColor", enabledColour);
            priceText.Color = enableTextColour;
            buyButtonText.Color = enableTextColour;
            buyButtonText.Text = Strings.GetStringFormat("IDS_BUY_MULTIPLE_CURRENCY", _reagentItem.multiplier);
            buyButtonScale.Scale();
            // Only the blocker's z changes, to 1; x and y are kept.
            blocker.localPosition = new Vector3(blocker.localPosition.x, blocker.localPosition.y, 1f);
            priceText.Text = _reagentItem.price.ToString();
        }

        // Selection sprite and pulse animation mark the not-enough state. They are hidden and
        // stopped once the player has enough.
        if (_enough)
        {
            counterText.Color = Color.white;
            selectionSprite.Color = Color.white;
            selectionSprite.gameObject.SetVisible(false);
            notEnoughAnimation.Stop();
        }
        else
        {
            counterText.Color = Color.red;
            selectionSprite.Color = Color.red;
            selectionSprite.gameObject.SetVisible(true);
            notEnoughAnimation.Play();
        }

        // Cracks are hidden on every refresh.
        cracksSprite.gameObject.SetVisible(false);
    }

    /// <summary>
    /// Checks enough of currency.
    /// </summary>
    /// <returns><c>true</c>, if there is enough of currency, <c>false</c> otherwise.</returns>
    public bool Enough()
    {
        return _enough;
    }

    private void OnBuyButtonPressed()
    {
        // Nothing happens when the player already has enough.
        if (_enough)
            return;

        // Only the exact string "hard" counts as buying for hard currency.
        bool buyForHard = (_reagentItem.currency == "hard");

        // The reported price is the item price for hard-currency purchases and 0 for any other
        // currency.
        LangUtils.InvokeEvent<PlayerData.Currency, int>(OnCurrencyPurchaseAttempt, _currency, buyForHard ? _reagentItem.price : 0);

        if (StandardDialog.CanBuyDialog(_app, buyForHard, _reagentItem.price, "Reagent Upgrade Purchase"))
        {
            // Adds the item's multiplier of currency, not the missing amount. The player may still
            // be short afterwards.
            _app.coreCtx.player.AddCurrency(_reagentItem.multiplier, _reagentItem.id);
            _app.saveFlags.Set(SaveManager.SaveType.Core);
            _flash.Start(_app, currencyImage.gameObject);
            // Re-running SetContent recomputes _enough, so when the player now has enough, the
            // price panel hides and later presses return early.
            SetContent(_app, _currency);
            LangUtils.InvokeEvent<PlayerData.Currency, int>(OnCurrencyPurchased,_currency, buyForHard ? _reagentItem.price : 0);
        }
    }

    private void Update()
    {
        _flash.Update();
    }

    private void OnDestroy()
    {
        // Clearing both events drops every subscriber when the view is destroyed.
        OnCurrencyPurchased = null;
        OnCurrencyPurchaseAttempt = null;
        _app = null;
    }
}
