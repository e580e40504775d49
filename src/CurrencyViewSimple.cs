using UnityEngine;

/// <summary>
/// Display currency object - PCS participant
/// </summary>
public class CurrencyViewSimple : MonoBehaviour
{
    public SpriteText counterText;
    public SpriteText counterTextShadow;
    public PackedSprite backgroundSprite;
    public SimpleSprite mainSprite;
    public GameObject bckg1;
    public GameObject bckg2;
    public GameObject bckg3;

    private void SetView(BaseCurrencyRef currencyRef)
    {
        Texture2D t = AssetBundlesUtils.CheckLoadAndInstantiateTexture(App.uiTexturesPath + "Currency/" + currencyRef.texture);
        mainSprite.SetTexture(t);
        mainSprite.SetUVs(new Rect(0, 0, 1, 1));

        if (App.IsInitialized())
            backgroundSprite.Color = App.Conf().shopConfig.rarityItemsColours[currencyRef.GetRarityIdx()];
        else
            backgroundSprite.Color = Color.magenta;
    }

    /// <summary>
    ///  Set display text for number in the left corner of this object 
    /// </summary>
    /// <param name="text">Text.</param>
    public void SetText(string text)
    {
        counterText.Text = text;
        if (counterTextShadow != null) counterTextShadow.Text = text; 

        // The background pieces are shown only when there is text, so a hidden count also hides
        // its frame.
        bckg1.SetVisible(!(0 == text.Length));
        bckg2.SetVisible(!(0 == text.Length));
        bckg3.SetVisible(!(0 == text.Length));
    }

    /// <summary>
    /// Sets the quantity.
    /// </summary>
    /// <param name="quantity">Quantity of PCS.</param>
    public void SetQuantity(int quantity)
    {
        // Zero and negative quantities both clear the label.
        if (quantity <= 0) SetText(string.Empty);    // don't show value 0
        else SetText(quantity.ToString());
    }

    /// <summary>
    /// Sets the quantity with special text format.
    /// </summary>
    /// <param name="needQuantity">Need quantity.</param>
    /// <param name="quantity">Quantity.</param>
    public void SetQuantity(int needQuantity, int quantity)
    {
        // Format for displaying currency quantity.
        string format = Zenmetor.Localization.Strings.GetString("IDS_CURRENCY_VIEW_SIMPLE_LABEL");
        // Set text into counter.                    
        SetText(string.Format(format, needQuantity, quantity));
    }

    /// <summary>
    /// Sets the currency.
    /// </summary>
    /// <param name="currencyRef">Currency reference.</param>
    /// <param name="quantity">Quantity of PCS.</param>
    public void SetCurrency(BaseCurrencyRef currencyRef, int quantity)
    {
        SetQuantity(quantity);
        SetView(currencyRef);
    }

    /// <summary>
    /// Sets the currency.
    /// </summary>
    /// <param name="currencyRef">Currency reference.</param>
    /// <param name="needQuantity">Need quantity.</param>
    /// <param name="quantity">Quantity.</param>
    public void SetCurrency(BaseCurrencyRef currencyRef, int needQuantity, int quantity)
    {
        SetQuantity(needQuantity, quantity);
        SetView(currencyRef);
    }
}
