/*
 * Pause menu for a dungeon. ShowDialog stores the dungeon context, labels the sound and music
 * buttons, and picks which tutorial blocker overlay is active. OnButtonPressed then toggles
 * settings, closes the menu or asks for retreat confirmation. Toggling sound or music flips the
 * app flag, refreshes the label and marks core data for saving. While the tutorial runs, restart,
 * resume and retreat fall through to the final branch, which just closes the menu.
 */
using UnityEngine;

public class PauseMenuDialog : AbstractClosableButtonsDialog
{
    private DungeonContext _dungeonContext;
    public GameObject tutorialBlockers;
    public GameObject tutorialBlockersTransparent;
    public static Color disabledColour = new Color(-0.2f, -0.2f, -0.2f, 0.0f);
    protected override string GetPrefabName()
    {
        return "PauseMenu";
    }

    public static PauseMenuDialog ShowDialog(DungeonContext dngCtx)
    {
        App app = dngCtx.app;
        PauseMenuDialog comp = ShowDialog(app, "PauseMenu") as PauseMenuDialog;

        // Must be set before the label setters, which read the sound and music flags through it.
        comp._dungeonContext = dngCtx;
        comp.SetSoundLabel();
        comp.SetMusicLabel();


         
        // When the app is initialized, the transparent blockers show during the tutorial;
        // otherwise the opaque blockers do, and in each case the other set is hidden.
        if (App.IsInitialized())
        {
            comp.tutorialBlockers.SetActiveRecursively(false);
            comp.tutorialBlockersTransparent.SetActiveRecursively(app.coreCtx.isTutorial);
            
            // lock "surrender" button at the tutorial
            if (app.coreCtx.isTutorial)
            {
                comp.GetButton("retreat").buttonProcessor.SetDisabled();
            }
        }
        else
        {
            // app not initialized now, during battle
            comp.tutorialBlockersTransparent.SetActiveRecursively(false);
            comp.tutorialBlockers.SetActiveRecursively(app.coreCtx.isTutorial);
        }


        return comp;
    }

    private void SetSoundLabel()
    {
        DialogButton btn = GetButton("sound");
        btn.buttonTitle = _dungeonContext.app.isSoundsEnabled ? Zenmetor.Localization.Strings.GetString("Sound ON") : Zenmetor.Localization.Strings.GetString("Sound OFF");
    }

    private void SetMusicLabel()
    {
        DialogButton btn = GetButton("music");
        btn.buttonTitle = _dungeonContext.app.isMusicEnabled ? Zenmetor.Localization.Strings.GetString("Music ON") : Zenmetor.Localization.Strings.GetString("Music OFF");
    }

    protected override void OnButtonPressed(string buttonID)
    {
        if (buttonID == "sound")
        {
            _dungeonContext.app.isSoundsEnabled = !_dungeonContext.app.isSoundsEnabled;
            SetSoundLabel();
            _dungeonContext.app.saveFlags.Set(SaveManager.SaveType.Core);
            
        }
        else if (buttonID == "music")
        {
            _dungeonContext.app.isMusicEnabled = !_dungeonContext.app.isMusicEnabled;
            SetMusicLabel();
            _dungeonContext.app.saveFlags.Set(SaveManager.SaveType.Core);
        }
        else if (buttonID == "restart" && !_dungeonContext.app.coreCtx.isTutorial)
        {
            CloseDialog();
        }
        else if (buttonID == "resume" && !_dungeonContext.app.coreCtx.isTutorial)
        {
            CloseDialog();
        }
        else if (buttonID == "retreat" && !_dungeonContext.app.coreCtx.isTutorial)
        {
            // The pause menu stays open until the stay/leave dialog answers through
            // Handle_ConfirmDialogButtonTap.
            StandardDialog.ShowStayLeaveDialog(_dungeonContext.app, _dungeonContext.isEventBattle).ButtonPressed += Handle_ConfirmDialogButtonTap;
            
        }
        else
        {
            CloseDialog();
        }
    }

    void Handle_ConfirmDialogButtonTap(string buttonID)
    {
        // Only "leave" retreats; any other answer just closes the pause menu as well.
        if (buttonID == "leave")
        {
            _dungeonContext.Retreat();
        }
        CloseDialog();
    }
}
