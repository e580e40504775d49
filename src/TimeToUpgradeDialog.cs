using UnityEngine;

/// <summary>
/// Dialog that tells the player it is time to upgrade; ShowDialog tells whether it was shown.
/// </summary>
public class TimeToUpgradeDialog : AbstractDialog
{
    public SpriteText TitleLabel;
    public SpriteText MessageLabel;

    public UIButton   OkButton;
    public UIButton   CloseButton;

    public UIAnimationCurves CurvesBackgroundIn;
    public UIAnimationCurves CurvesContentIn;

    private Context _ctx;

    protected override string GetPrefabName() { return "TimeToUpgradeDialog"; }

    /// <summary>
    /// Shows after a streak of losses, at most once per completed threshold of the configured
    /// streak (with 5, after the 5th, 10th... loss in a row); a win starts the count over. Never
    /// shown in the tutorial or when the configured streak is 0 or less.
    /// </summary>
    public static bool ShowDialog(App app, Context ctx)
    {
        if (app.coreCtx.isTutorial)
        {
            return false;
        }

        int maxLoseAmountInRow = app.conf.player.loseAmountInRowToShowTimeToUpgradeDialog;
        if (maxLoseAmountInRow <= 0)
        {
            return false;
        }

        if (app.coreCtx.analytics.winAmountInRow > 0)
        {
            app.coreCtx.player.lastTimeToUpgradeDialogShownIndex = 0;
            app.saveFlags.Set(SaveManager.SaveType.Core);
        }

        int calcedIndex = app.coreCtx.analytics.loseAmountInRow / maxLoseAmountInRow;
        if (app.coreCtx.player.lastTimeToUpgradeDialogShownIndex < calcedIndex)
        {
            app.coreCtx.player.lastTimeToUpgradeDialogShownIndex = calcedIndex;
            app.saveFlags.Set(SaveManager.SaveType.Core);

            var dialog = AbstractDialog.ShowDialog(app, "TimeToUpgradeDialog") as TimeToUpgradeDialog;
            dialog.Initialize(ctx);

            return true;
        }

        return false;
    }

    private void Initialize(Context ctx)
    {
        _ctx = ctx;

        TitleLabel.Text   = Zenmetor.Localization.Strings.GetString("IDS_TIME_TO_UPGRADE_TITLE");
        MessageLabel.Text = Zenmetor.Localization.Strings.GetString("IDS_TIME_TO_UPGRADE_TEXT");
        OkButton.Text     = Zenmetor.Localization.Strings.GetString("IDS_TIME_TO_UPGRADE_BTN_OK");

        OkButton.GetComponent<ButtonProcessor>().OnButtonPressed    += OnOkButtonPressed;
        CloseButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnCloseButtonPressed;

        StartAnimationIn();
    }

    /// <summary>
    /// Takes the player to the inventory, where the items are upgraded: from the map it switches
    /// to the UI and closes at once, in the UI it switches the screen and animates out.
    /// </summary>
    private void OnOkButtonPressed()
    {
        if (_ctx is MapContext && _app.mapCtx.started)
        {
            UIContextStartUpProfile startUpProfile = new UIContextStartUpProfile();
            startUpProfile.screenNameToStart = "Inventory";
            _app.SwitchToUIScreenFromMap(startUpProfile);

            CloseDialog();
        }
        else if (_ctx is UIContext && _app.uiCtx.started)
        {
            if (_app.uiCtx.currentScreen.Name() != "Inventory")
            {
                _app.uiCtx.SwitchScreenTo("Inventory");
            }

            StartAnimationOut();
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
