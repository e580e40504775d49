/*
 * Tells the player a currency cannot be spent. ShowDialog opens the prefab, and Initialize shows
 * the currency with an amount of zero and a localized message built from the currency name.
 */
using System;
using UnityEngine;
using Zenmetor.Localization;

/// <summary>
/// standart error dialog
/// </summary>
public class NotEnoughtCurrencyDialog : AbstractClosableButtonsDialog
{
    /// <summary>
    /// currency control
    /// </summary>
    public CurrencyViewSimple currencyView;

    /// <summary>
    /// message text
    /// </summary>
    public SpriteText dialogText;

    protected override string GetPrefabName()
    {
        return "NotEnoughtCurrencyDialog";
    }

    public static NotEnoughtCurrencyDialog ShowDialog(App app, BaseCurrencyRef currencyRef)
    {
        NotEnoughtCurrencyDialog comp = ShowDialog(app, "NotEnoughtCurrencyDialog") as NotEnoughtCurrencyDialog;
        comp.Initialize(currencyRef);
        return comp;
    }

    private void Initialize(BaseCurrencyRef currencyRef)
    {
        currencyView.SetCurrency(currencyRef, 0);
        dialogText.Text = Strings.GetStringFormat("IDS_CAN_NOT_SPEND_CURRENCY_TEXT", currencyRef.name);
    }

    private void Handle_ButtonPressed(String buttonID)
    {
        // Only the "ok" id closes the dialog; any other id is ignored.
        if (buttonID == "ok")
        {
            CloseDialog();
        }
    }
}
