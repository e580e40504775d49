/*
 * Drives cloud save and load of the local save file from one entry point, plus a timer-based async
 * operation that feeds the loading screen. TryShowICloudPopup checks support, availability,
 * sign-in and connectivity in turn, then opens a Load/Save choice whose button ids lead to a
 * yes/no confirmation. Saving reads the save file from the app's files path and hands its content
 * to the cloud service. Loading raises the loading splash, starts the cloud load and leaves a
 * persistent waiter object that relaunches the game once the load flag is set without an error.
 * Each nested handler re-checks App.IsValid because it runs later, on a button press.
 */
using System;
using System.IO;
using UnityEngine;
using Zenmetor.Plugins.ASocial;
using System.Collections.Generic;

/// <summary>
/// Async operation whose progress comes from elapsed real time rather than from actual work: it
/// rises linearly toward 1 over the given duration and reads 1 as soon as the predicate returns
/// true.
/// </summary>
public class TimeContextAsyncOperation : IContextAsyncOperation
{
	private Func<bool> _predicate;
	private float _time;
	private float _workTime;
	private float _lastTime;
	public float progressValue;
	
	public TimeContextAsyncOperation(float time, Func<bool> predicate)
	{
		_time = time;
		_predicate = predicate;
		_workTime = 0f;
		// The clock starts at construction, so the first progress read already counts the time
		// since the operation was created.
		_lastTime = Time.realtimeSinceStartup;
	}
	
	public bool isDone
	{
		get
		{
			return _predicate();
		}
	}
	
	/// <summary>
	/// Reading progress changes state: each read adds the real time since the previous read, or
	/// since construction, to _workTime. With time 30, a read 15 seconds after construction gives
	/// 0.5, and a read at 45 seconds is capped at 1.
	/// </summary>
	public float progress
	{
		get
		{
			// realtimeSinceStartup is not affected by Time.timeScale, so the fill keeps advancing
			// while game time is paused.
			float deltaTime = Time.realtimeSinceStartup - _lastTime;
			_lastTime = Time.realtimeSinceStartup;
			_workTime += deltaTime;
			
			float progress = _predicate() ? 1f : Math.Min(1f, _workTime / _time);
			return progress;
		}
	}
}

public static class ICloudDialog
{
    private class CloudLoadWaiter : MonoBehaviour
    {
        /// <summary>
        /// Destroy is deferred by Unity until after the current frame's updates, so the relaunch
        /// check right after it still runs in this frame.
        /// </summary>
        private void Update()
        {
            if (UnityApplication.loadingFromCloudDone)
            {
                Destroy(gameObject);
                if (!UnityApplication.cloudLoadError)
                {
                    AJavaTools.Util.RelaunchGame();
                }
            }
        }
    }

    /// <summary>
    /// The "yes" and "no" ids are what the load confirmation handler compares against; only "yes"
    /// continues.
    /// </summary>
    private static StandardDialog ShowICloudLoadConfirmDlg(App app)
    {
        List<DialogButtonData> buttons = new List<DialogButtonData>();
        DialogButtonData yesButtonData = new DialogButtonData("yes", Zenmetor.Localization.Strings.GetString("IDS_ICLOUD_LOAD_CONFIRM_YES"), CustomButton.Colour.SEA, CustomButton.Size.wide);
        DialogButtonData noButtonData = new DialogButtonData("no", Zenmetor.Localization.Strings.GetString("IDS_ICLOUD_LOAD_CONFIRM_NO"), CustomButton.Colour.SEA, CustomButton.Size.wide);
        buttons.Add(yesButtonData);
        buttons.Add(noButtonData);
        
        StandardDialog confirmationDlg = StandardDialog.ShowDialog(
            app,
            buttons,
            Zenmetor.Localization.Strings.GetString("IDS_ICLOUD_LOAD_CONFIRM_TITLE"),
            Zenmetor.Localization.Strings.GetString("IDS_ICLOUD_LOAD_CONFIRM_TEXT"),
            true
        );
        
        return confirmationDlg;
    }
    
    /// <summary>
    /// Same yes/no layout as the load confirmation, with save strings; the save handler acts only
    /// on "yes".
    /// </summary>
    private static StandardDialog ShowICloudSaveConfirmDlg(App app)
    {
        List<DialogButtonData> buttons = new List<DialogButtonData>();
        DialogButtonData yesButtonData = new DialogButtonData("yes", Zenmetor.Localization.Strings.GetString("IDS_ICLOUD_SAVE_CONFIRM_YES"), CustomButton.Colour.SEA, CustomButton.Size.wide);
        DialogButtonData noButtonData = new DialogButtonData("no", Zenmetor.Localization.Strings.GetString("IDS_ICLOUD_SAVE_CONFIRM_NO"), CustomButton.Colour.SEA, CustomButton.Size.wide);
        buttons.Add(yesButtonData);
        buttons.Add(noButtonData);
        
        StandardDialog confirmationDlg = StandardDialog.ShowDialog(
            app,
            buttons,
            Zenmetor.Localization.Strings.GetString("IDS_ICLOUD_SAVE_CONFIRM_TITLE"),
            Zenmetor.Localization.Strings.GetString("IDS_ICLOUD_SAVE_CONFIRM_TEXT"),
            true
        );
        
        return confirmationDlg;
    }
    
    /// <summary>
    /// The "load" and "save" ids are matched in TryShowICloudPopup's handler; any other id does
    /// nothing there.
    /// </summary>
    private static StandardDialog ShowICloudDlg(App app)
    {
        List<DialogButtonData> buttons = new List<DialogButtonData>();
        DialogButtonData loadButtonData = new DialogButtonData("load", Zenmetor.Localization.Strings.GetString("IDS_ICLOUD_BTN_LOAD"), CustomButton.Colour.SEA, CustomButton.Size.wide);
        DialogButtonData saveButtonData = new DialogButtonData("save", Zenmetor.Localization.Strings.GetString("IDS_ICLOUD_BTN_SAVE"), CustomButton.Colour.SEA, CustomButton.Size.wide);
        
        buttons.Add(loadButtonData);
        buttons.Add(saveButtonData);
        
        StandardDialog icloudDlg = StandardDialog.ShowDialog(
            app,
            buttons,
            Zenmetor.Localization.Strings.GetString("IDS_ICLOUD_TITLE"),
            Zenmetor.Localization.Strings.GetString("IDS_ICLOUD_TEXT"),
            true
        );
        
        return icloudDlg;
    }
    
    public static void TryShowICloudPopup(App app)
    {
        // In the shown code this object is used only for the IsSupported and IsAvailable checks;
        // the save and load themselves go through PlayGameServices and UnityApplication.
        ICloud icloud = new ICloud();
        // Logged on every call before any check, so a tap is counted even when no cloud dialog
        // opens.
        GameAnalytics.Log_ICLOUD_BUTTON_TAP();
        if (!icloud.IsSupported)
        {
            StandardDialog.ShowOkDialog(
                app,
                Zenmetor.Localization.Strings.GetString("IDS_ICLOUD_UNSUPPORTED_TITLE"),
                Zenmetor.Localization.Strings.GetString("IDS_ICLOUD_UNSUPPORTED_TEXT")
            );
        }
        else if (!icloud.IsAvailable)
        {
            StandardDialog.ShowOkDialog(
                app,
                Zenmetor.Localization.Strings.GetString("IDS_ICLOUD_IS_NOT_AVAILABLE_TITLE"),
                Zenmetor.Localization.Strings.GetString("IDS_ICLOUD_IS_NOT_AVAILABLE_TEXT")
            );
        }
        else if (!PlayGameServices.IsSignedIn)
        {
            // When the player is not signed in, this call only starts sign-in and shows no cloud
            // dialog.
            PlayGameServices.SignIn();
        }
        else
        {
            // The connection is checked again inside each confirmation, so connectivity is
            // verified at the moment the save or load actually runs.
            if (app.CheckInternetConnection(true))
            {
                StandardDialog icloudDlg = ShowICloudDlg(app);
                
                icloudDlg.ButtonPressed += delegate(string idICloud) {
                    if (App.IsValid(app))
                    {
                        if ("save" == idICloud)
                        {
                            GameAnalytics.Log_ICLOUD_SAVE_TAP();
                            StandardDialog saveConfirmDlg = ShowICloudSaveConfirmDlg(app);
                            
                            saveConfirmDlg.ButtonPressed += delegate(string idSaveConfirm) {
                                if ( App.IsValid(app) && "yes" == idSaveConfirm)
                                {
                                    Debug.Log("tdoe save");
                                    if (app.CheckInternetConnection(true))
                                    {
                                        Debug.Log("tdoe save1");
                                        Debug.Log("Save: filename" + App.saveFileName);
                                        // The save file is read whole from the files path joined
                                        // with App.saveFileName and passed straight to
                                        // SaveToCloud; the completion dialog is shown right after
                                        // that call returns.
                                        PlayGameServices.SaveToCloud(StorageManager.ReadFromLocation(Path.Combine(AJavaTools.GameInfo.GetFilesPath(), App.saveFileName)));
                                        StandardDialog.ShowOkDialog(
                                            app,
                                            Zenmetor.Localization.Strings.GetString("IDS_ICLOUD_SAVE_COMPLETE_TITLE"),
                                            Zenmetor.Localization.Strings.GetString("IDS_ICLOUD_SAVE_COMPLETE_TEXT")
                                        );
                                    }
                                }
                            };
    
                        }
                        else if ("load" == idICloud)
                        {
                            GameAnalytics.Log_ICLOUD_LOAD_TAP();
                            StandardDialog loadConfirmDlg = ShowICloudLoadConfirmDlg(app);
                                                        
                            loadConfirmDlg.ButtonPressed += delegate(string idLoadConfirm) {
                                if (App.IsValid(app))
                                {
                                    if ("yes" == idLoadConfirm)
                                    {
                                        if (app.CheckInternetConnection(true))
                                        {
                                            Debug.Log("iCloud.Start");
                                            LoadingSplashRotator.RotateLoadingScreen(LoadingTipRef.Context.UI, null, null);
                                            
                                            Loader.LoadingSplashTurnOn();
                                            
                                            bool done = false;
                                            // The Loader's progress comes from a 30-second timer
                                            // operation, so the bar fills by real time and reaches
                                            // 1 at 30 seconds or as soon as the predicate returns
                                            // true.
                                            new Loader(string.Empty, new TimeContextAsyncOperation(30f, () => done), true).Start();
                                            
                                            if (PlayGameServices.IsSignedIn)
                                            {
                                                // The waiter created below polls UnityApplication's
                                                // static cloud-load flags; it does not rely on the
                                                // result handler passed here.
                                                UnityApplication.Instance().LoadFromICloud(10f, UnityApplication.Instance().LoadICloudResult);
                                                
                                                // Checks the cloud load flag once per frame until it
                                                // is set. The relaunch happens only when the load
                                                // finished without an error.
                                                GameObject waiter = new GameObject("CloudLoadWaiter");
                                                // DontDestroyOnLoad keeps the waiter alive through
                                                // scene loads, so polling is not cut short if the
                                                // scene changes while loading.
                                                UnityEngine.Object.DontDestroyOnLoad(waiter);
                                                waiter.AddComponent<CloudLoadWaiter>();
                                            }
                                        }
                                    }
                                }
                            };
                        }
                    }
                }; 
            }
        }
    }
}
