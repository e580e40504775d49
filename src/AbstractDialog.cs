using System;
using Zenmetor.AJavaTools;
using Zenmetor.Localization;
using UnityEngine;

/// <summary>
/// Abstract dialog.
/// </summary>
public abstract class AbstractDialog : MonoBehaviour
{
    protected App _app;

    protected abstract string GetPrefabName();

    /// <summary>
    /// Occurs when dialog is closed.
    /// </summary>
    public event Action OnDialogClosed;

    protected static AbstractDialog ShowDialog(App app, string prefabName)
    {
        // Assumes the queue returns an AbstractDialog.
        AbstractDialog dialog = app.dialogsQueue.ShowDialog<AbstractDialog>(prefabName);
        dialog._app = app;
        app.popUpShown = true;
        return dialog;
    }

    /// <summary>
    /// Close this dialog with sending an event about closing.
    /// </summary>
    public virtual void CloseDialog()
    {
        CloseDialogImpl();
    }

    /// <summary>
    /// Close implementation.
    /// </summary> 
    protected void CloseDialogImpl()
    {
         _app.dialogsQueue.Close(this);
        _app.popUpShown = false;

        // popUpShown resets before subscribers run, so a dialog they open keeps it set; the event
        // is then cleared so each close notifies listeners once.
        LangUtils.InvokeEvent(OnDialogClosed);

        OnDialogClosed = null;
    }

    protected virtual void OnDestroy()
    {
        _app = null;
    }

    public virtual string DialogName()
    {
        return GetPrefabName();
    }

    void Update()
    {
        // The back key closes the dialog only when the app is not loading, a mystery box is not
        // spinning, the tutorial is not running, and the discount hero pack dialog is not open.
        if (_app != null && !_app.loadingNow && Input.GetKeyUp(KeyCode.Escape) &&
            !_app.onMysteryBoxSpin && !_app.coreCtx.isTutorial && !_app.onDiscountHeroPackDialog)
        {
            if (GetPrefabName() != "BattleStartDialog" && _app.MysteryBoxDetailsShown && !_app.MysteryBoxYouWonShown)
                _app.MysteryBoxDetailsShown = !_app.MysteryBoxDetailsShown;

            if (_app.onMapStoryDialogShown)
            {
                ((OnMapStoryDialog)this).OnBackButtonPressed();
            }
            else
            {
                if (!_app.MysteryBoxYouWonShown)
                {
                    CloseDialog();
                }
            }
        }
    }
}

public class WaitForDialogAction : GameAction
{
    AbstractDialog _dialog;

    public WaitForDialogAction(AbstractDialog dialog)
    {
        _dialog = dialog;
    }

    public override void Start()
    {
        base.Start();
        _dialog.OnDialogClosed += Handle_DialogClosed;
    }

    void Handle_DialogClosed()
    {
        Finish();
    }

    /// <summary>
    /// Unsubscribes so a dialog closed later cannot finish an action that has already been
    /// released.
    /// </summary>
    protected override void Release()
    {
        _dialog.OnDialogClosed -= Handle_DialogClosed;
    }
}
