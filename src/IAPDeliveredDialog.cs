/*
 * Shows a currency-reward notice after currency is granted. It comes in three variants: one built
 * from a purchased shop item, and two that take a currency code and amount directly, each with its
 * own title and message strings. Each static entry opens the dialog by name, builds the localized
 * text and passes it to the four-argument Initialize, which fills the money view and labels and
 * starts the in-animation. Closing plays the out-animation first and leaves the actual close to
 * its callback.
 */
using UnityEngine;

public class IAPDeliveredDialog : AbstractClosableButtonsDialog
{
	public SpriteText TitleLabel;
	public SpriteText MessageLabel;
	
	public UIAnimationCurves CurvesBackgroundIn;
	public UIAnimationCurves CurvesContentIn;
	
	public Transform moneyViewPlaceholder;
	
	public static IAPDeliveredDialog ShowItemDialog(App app, CurrencyShopItem item)
	{
		// The dialog is fetched by prefab name and cast with as; if the result is not an
		// IAPDeliveredDialog, dlg is null and the Initialize call throws.
		IAPDeliveredDialog dlg = AbstractDialog.ShowDialog(app, "IAPDeliveredDialog") as IAPDeliveredDialog;
		dlg.Initialize(item);
		return dlg;
	}
    	
    public static IAPDeliveredDialog ShowTapJoyDialog(App app, string currency, int quantity)
    {
        IAPDeliveredDialog dlg = AbstractDialog.ShowDialog(app, "IAPDeliveredDialog") as IAPDeliveredDialog;
        string localizedTitle = Zenmetor.Localization.Strings.GetString("IDS_TAPJOY_DELIVERED_DIALOG_TITLE");
        // The message's format argument is the localized currency name from GetCurrency, not the
        // quantity; the quantity only reaches the money view.
        string localizedMessage = Zenmetor.Localization.Strings.GetStringFormat("IDS_TAPJOY_DELIVERED_DIALOG_MESSAGE", IAPDeliveredDialog.GetCurrency(currency));
        dlg.Initialize(currency, quantity, localizedTitle, localizedMessage);
        return dlg;
    }
    
    public static IAPDeliveredDialog ShowFreeHC(App app, string currency, int quantity)
    {
        IAPDeliveredDialog dlg = AbstractDialog.ShowDialog(app, "IAPDeliveredDialog") as IAPDeliveredDialog;
        string localizedTitle = Zenmetor.Localization.Strings.GetString("IDS_TUTORIAL_FINISH_DIALOG_TITLE");
        string localizedMessage = Zenmetor.Localization.Strings.GetStringFormat("IDS_TUTORIAL_FINISH_DIALOG_MESSAGE", IAPDeliveredDialog.GetCurrency(currency));
        dlg.Initialize(currency, quantity, localizedTitle, localizedMessage);
        return dlg;
    }
    
	protected override string GetPrefabName()
	{
		return "IAPDeliveredDialog";
	}
    
    /// <summary>
    /// Maps a currency code to its display name: "hard" gives the gems string, "soft" the coins
    /// string, and any other code, null included, gives string.Empty.
    /// </summary>
    private static string GetCurrency(string currency)
    {
        if (currency == "hard")
        {
            return Zenmetor.Localization.Strings.GetString("IDS_CURRENCY_GEMS_ANDROID");
        }
        if (currency == "soft")
        {
            return Zenmetor.Localization.Strings.GetString("IDS_CURRENCY_COINS");
        }
        return string.Empty;
    }
    
    private void Initialize(CurrencyShopItem item)
    {
        // Here only the title is formatted with the currency name and the message is a fixed
        // string, the reverse of the two direct variants, whose message carries the currency name.
        string localizedTitle = Zenmetor.Localization.Strings.GetStringFormat("IDS_IAP_DELIVERED_DIALOG_TITLE", GetCurrency(item.Currency()));
        Initialize(item.Currency(), item.Quantity(), localizedTitle, Zenmetor.Localization.Strings.GetString("IDS_IAP_DELIVERED_DIALOG_MESSAGE"));
    }
    
    private void Initialize(string currency, int quantity, string localizedTitle, string localizedMessage)
    {        
        // The money view gets true only for "hard"; every other code, "soft" included, is passed
        // as false.
        ReferenceView.CreateMoney(currency == "hard", quantity, moneyViewPlaceholder);
        TitleLabel.Text = localizedTitle;
        MessageLabel.Text = localizedMessage;
        StartAnimationIn();
	}
    
    /// <summary>
    /// Overriding CloseDialog routes every close request through the out-animation instead of
    /// closing at once.
    /// </summary>
    public override void CloseDialog()
    {
        StartAnimationOut();
    }
    
    private void StartAnimationIn()
    {
        UIActionUtils.StartDialogAnimationIn(CurvesBackgroundIn, CurvesContentIn);	
    }
    
	private void StartAnimationOut()
	{
        // The delegate handed to the out-animation is where CloseDialogImpl runs, so the dialog is
        // not closed inside CloseDialog itself.
        UIActionUtils.StartDialogAnimationOut(CurvesBackgroundIn, CurvesContentIn, delegate {
            CloseDialogImpl();
        });
	}
}
