/*
 * Grants a runic item once, after a configured mission is completed, and announces it. ShowDialog
 * does the grant outside the tutorial, when the runicItem feature version is reported deprecated
 * and the unlock mission is done. It adds the item and the configured speed-up currencies, records
 * the feature version, flags a core save, logs analytics and opens the dialog. The dialog's button
 * leads to the Inventory screen for the configured hero. From the map it switches context; in the
 * UI context it changes screen and then opens RunicItemInfoDialog.
 */
using UnityEngine;
using Zenmetor.Localization;

/**
 * RunicItemMessageDialog
 */
public class RunicItemMessageDialog : AbstractButtonsDialog
{
    public SpriteText TitleLabel;
    public SpriteText MessageLabel;
    public UIAnimationCurves CurvesBackgroundIn;
    public UIAnimationCurves CurvesContentIn;

    public Transform viewPlaceholder;

    /// <summary>
    /// The context the dialog was opened from; the button handler checks whether it is a MapContext
    /// to choose its path.
    /// </summary>
    private Context _ctx;

    /// <summary>
    /// Returns true only when the grant ran and the dialog was shown. Every other path returns
    /// false without changing anything.
    /// </summary>
    public static bool ShowDialog(App app, Context ctx)
    {
        if (app.coreCtx.isTutorial)
        {
            return false;
        }

        // WA: Feature version indicated flag deprecation.
        if (app.coreCtx.features.IsVersionDeprecated("runicItem", app.conf.features.versions))
        {
            Mission regularMission = app.coreCtx.missionManager.GetMissionById(app.conf.features.runicItem.unlockMissionId);
            if (regularMission != null && regularMission.isCompleted)
            {
                // Add item to the inventory.
                IEquippable runic = app.coreCtx.AddItemToInventory(app.conf.features.runicItem.runicItemId, "RUNIC_ITEM_TUTORIAL", true);

                // Deprecate the feature.
                app.coreCtx.features.SetFeatureVersionByName("runicItem", app.conf.features.versions);

                // Add speedup currencies for the tutorial.
                app.conf.features.speedUpCurrencies.ForEach(pair => {
                    app.coreCtx.AddCurrencyWithAnalytics(pair.amount, pair.id, GameAnalytics.FAUCET.Tutorial, app.conf.features.runicItem.runicItemId);
                });

                // Save.
                app.saveFlags.Set(SaveManager.SaveType.Core);
                GameAnalytics.Log_RUNIC_ITEM_TUTORIAL(app.conf.features.runicItem.runicItemId);
                
                RunicItemMessageDialog dialog = AbstractDialog.ShowDialog(app, "RunicItemMessageDialog") as RunicItemMessageDialog;
                // The inventory result is cast to RunicItem, and Initialize reads its reference to
                // build the item view.
                dialog.Initialize(ctx, runic as RunicItem);

                return true;
            }
        }

        return false;
    }

    protected override string GetPrefabName() 
    {
        return "RunicItemMessageDialog"; 
    }

    private void Initialize(Context ctx, RunicItem runicItem)
    {
        _ctx = ctx;

        ReferenceView.CreateItem(runicItem.GetReference(), viewPlaceholder, _app.coreCtx);

        TitleLabel.Text = Strings.GetString("IDS_RUNIC_ITEM_MESSAGE_TITLE");
        MessageLabel.Text = Strings.GetString("IDS_RUNIC_ITEM_MESSAGE_TEXT");

        ButtonPressed += Hanler_ButtonPressed;

        StartAnimationIn();
    }

    private void Hanler_ButtonPressed(string id)
    {
        // From a started map, the switch goes through a start-up profile that asks for the
        // Inventory screen, the runic hero and the runic info, and the dialog closes at once.
        // Otherwise, if the UI context is started, the screen and hero are set in place and the
        // closing animation then opens RunicItemInfoDialog. If neither context is started, the
        // press does nothing.
        if (_ctx is MapContext && _app.mapCtx.started)
        {
            UIContextStartUpProfile startUpProfile = new UIContextStartUpProfile();
            startUpProfile.currentClassHeroId = _app.conf.features.runicItem.heroId;
            startUpProfile.screenNameToStart = "Inventory";
            startUpProfile.openRunicInfo = true;
            _app.SwitchToUIScreenFromMap(startUpProfile);

            CloseDialog();
        }
        else if (_app.uiCtx.started)
        {
            if (_app.uiCtx.currentScreen.Name() != "Inventory")
            {
                _app.uiCtx.SwitchScreenTo("Inventory");
            }

            _app.uiCtx.currentHero = _app.coreCtx.GetHeroById(_app.conf.features.runicItem.heroId);

            var inventoryScreen = _app.uiCtx.GetScreen("Inventory") as InventoryScreen;
            inventoryScreen.TerminatHeroesListShowing();

            StartAnimationOut(true);
        }
    }

    /// <summary>
    /// A plain close animates out without opening the info dialog. CloseDialogImpl performs the
    /// actual close once the animation completes.
    /// </summary>
    public override void CloseDialog()
    {
        StartAnimationOut(false);
    }

    private void StartAnimationIn()
    {
        UIActionUtils.StartDialogAnimationIn(CurvesBackgroundIn, CurvesContentIn);
    }

    private void StartAnimationOut(bool openRunicInfo)
    {
        UIActionUtils.StartDialogAnimationOut(CurvesBackgroundIn, CurvesContentIn, () =>
        {
            CloseDialogImpl();

            if (openRunicInfo)
            {
                RunicItemInfoDialog.ShowDialog(_app);
            }
        });
    }
}
