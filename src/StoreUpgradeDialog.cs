/*
 * Announces a newly unlocked store item level once per level change and can send the player to the
 * Store screen. ShowDialog compares the UI context's current and previous unlocked levels,
 * notifies PlayHavenHandler, records the level as seen and opens the dialog. OK switches to Store
 * from the map or the UI context, while close only animates out.
 */
using UnityEngine;


public class StoreUpgradeDialog : AbstractDialog
{
    public SpriteText TitleLabel;
    public SpriteText TitleLabelShadow;

    public TextScale  titleLabelScale;
    public TextScale  titleLabelShadowScale;

    public SpriteText MessageLabel;
    public SpriteText MessageLabelShadow;

    public TextScale  messageLabelScale;
    public TextScale  messageLabelShadowScale;    

    public UIButton   OkButton;
    public UIButton   CloseButton;

    public UIAnimationCurves CurvesBackgroundIn;
    public UIAnimationCurves CurvesContentIn;

    private Context _ctx;

    public static bool ShowDialog(App app, Context ctx)
    {
        // Nothing is shown during the tutorial or when the level has not changed since the last
        // showing.
        if (app.coreCtx.isTutorial || app.uiCtx.previousItemUnlockedLevel == app.uiCtx.itemUnlockedLevel)
        {
            return false;
        }

        PlayHavenHandler.Handle_NewTierUnlocked(app.uiCtx.itemUnlockedLevel);

        // Recording the level before showing makes any further call return false until the level
        // changes again.
        app.uiCtx.previousItemUnlockedLevel = app.uiCtx.itemUnlockedLevel;
        
        var dialog = AbstractDialog.ShowDialog(app, "StoreUpgradeDialog") as StoreUpgradeDialog;
        dialog.Initialize(ctx);

        return true;
    }

    protected override string GetPrefabName() { return "StoreUpgradeDialog"; }

    private void Initialize(Context ctx)
    {
        _ctx = ctx;

        MessageLabel.Text       = Zenmetor.Localization.Strings.GetString("IDS_STORE_UPDATE_TEXT");
        TitleLabel.Text         = Zenmetor.Localization.Strings.GetString("IDS_STORE_UPDATE_TITLE");


        // Shadow labels copy the finished localized texts so both layers show the same string
        // before scaling.
        MessageLabelShadow.Text = MessageLabel.Text;
        TitleLabelShadow.Text   = TitleLabel.Text;

        OkButton.Text           = Zenmetor.Localization.Strings.GetString("IDS_STORE_UPDATE_BTN_OK");

        titleLabelScale.Scale();
        titleLabelShadowScale.Scale();
        messageLabelScale.Scale();
        messageLabelShadowScale.Scale();

        OkButton.GetComponent<ButtonProcessor>().OnButtonPressed      += OnOkButtonPressed;
        CloseButton.GetComponent<ButtonProcessor>().OnButtonPressed   += OnCloseButtonPressed;

        StartAnimationIn();
    }

    private void OnOkButtonPressed()
    {
        // From the map, the dialog closes at once after requesting the Store screen. In the UI
        // context it switches to Store, skipping the switch when Store is already current, and
        // then animates out. Any other context leaves the dialog open.
        if (_ctx is MapContext && _app.mapCtx.started)
        {
            UIContextStartUpProfile startUpProfile = new UIContextStartUpProfile();
            startUpProfile.screenNameToStart = "Store";
            _app.SwitchToUIScreenFromMap(startUpProfile);

            CloseDialog();
        }
        else if (_ctx is UIContext && _app.uiCtx.started)
        {
            if (_app.uiCtx.currentScreen.Name() != "Store")
            {
                _app.uiCtx.SwitchScreenTo("Store");
            }

            StartAnimationOut();
        }
        else
        {

        }
    }

    private void OnCloseButtonPressed()
    {
        StartAnimationOut();     
    }

    private void StartAnimationIn()
    {
        UIActionUtils.StartDialogAnimationIn(CurvesBackgroundIn, CurvesContentIn);
    }

    private void StartAnimationOut()
    {
        UIActionUtils.StartDialogAnimationOut(CurvesBackgroundIn, CurvesContentIn, () =>
        {
		    CloseDialog();
        });
    }
}
