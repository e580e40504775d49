/*
 * Shows the speed-up currency tutorial: localized title, message and OK text, plus one view per
 * speed-up currency with the amount configured for the tutorial grant. ShowDialog instantiates the
 * prefab and calls Initialize once. Both the OK and close buttons play the closing animation,
 * which then closes the dialog.
 */
using UnityEngine;
using Zenmetor.Localization;

public class SpeedUpTutorialDialog : AbstractDialog
{
	public static SpeedUpTutorialDialog ShowDialog(App app)
	{
		var dialog = AbstractDialog.ShowDialog(app, "SpeedUpTutorialDialog") as SpeedUpTutorialDialog;
		dialog.Initialize();

		return dialog;
	}
	
	protected override string GetPrefabName() { return "SpeedUpTutorialDialog"; }
		
    public SpriteText TitleLabel;
    public TextScale  titleLabelScale;

    public SpriteText MessageLabel;
    public TextScale  messageLabelScale;

    public UIButton OkButton;
    public UIButton CloseButton;

    public UIAnimationCurves CurvesBackgroundIn;
    public UIAnimationCurves CurvesContentIn;

    public Transform currencyPlaceHolder1;
    public Transform currencyPlaceHolder2;
		
    /// <summary>
    /// The shown amount comes from the configured speedUpCurrencies entry whose id matches the
    /// reference. If there is no match, the amount stays 0 and the view's text is set to empty
    /// instead of showing a zero.
    /// </summary>
    private void AddCurrencyView(Transform anchor, BaseCurrencyRef currencyRef)
    {
        var currencyViewObject = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "CurrencyViewSimple");
        currencyViewObject.transform.parent = anchor;
        currencyViewObject.transform.localPosition = Vector3.zero;
        currencyViewObject.transform.localScale = Vector3.one;

        int amount = 0;
        App.IdAmountPair pair = _app.conf.features.speedUpCurrencies.Find(currencyPair => { return currencyPair.id == currencyRef.id; } );
        if (pair != null)
        {
            amount = pair.amount;
        }

        CurrencyViewSimple currencyViewSimple = currencyViewObject.GetComponent<CurrencyViewSimple>();
        currencyViewSimple.SetCurrency(currencyRef, amount);
        if (amount == 0)
        {
            currencyViewSimple.SetText(string.Empty);
        }
    }

	private void Initialize()
	{
        MessageLabel.Text = Strings.GetString("IDS_SPEED_UP_CURRENCY_TUTORIAL_TEXT");
        TitleLabel.Text = Strings.GetString("IDS_SPEED_UP_CURRENCY_TUTORIAL_TITLE");
        OkButton.Text = Strings.GetString("IDS_SPEED_UP_CURRENCY_TUTORIAL_BTN_OK");

        titleLabelScale.Scale();
        messageLabelScale.Scale();

        // The two views use the same currency ids that SpeedUpDialog offers on its left and right
        // buttons.
        AddCurrencyView(currencyPlaceHolder1, Reference.Get<SpeedUpCurrencyRef>("currency_speedup_1h"));
        AddCurrencyView(currencyPlaceHolder2, Reference.Get<SpeedUpCurrencyRef>("currency_speedup_full"));

        // Handlers are attached here, and ShowDialog calls this only once per new instance.
        OkButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnOkButtonPressed;
        CloseButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnCloseButtonPressed;

        StartAnimationIn();
    }

    private void OnOkButtonPressed()
    {
        StartAnimationOut();
    }

    private void OnCloseButtonPressed()
    {
        StartAnimationOut();
    }

    private void StartAnimationIn()
    {
        UIActionUtils.StartDialogAnimationIn(CurvesBackgroundIn, CurvesContentIn);
    }

    /// <summary>
    /// Both button handlers end up here. CloseDialog runs in the animation's completion callback,
    /// so the dialog stays until the content and background have animated out.
    /// </summary>
    private void StartAnimationOut()
    {
        UIActionUtils.StartDialogAnimationOut(CurvesBackgroundIn, CurvesContentIn, () =>
                                                                                    {
													                                   	CloseDialog();
                                                                                    });
    }
}
