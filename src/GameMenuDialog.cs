/*
 * A settings and info menu. Initialize copies the app's sound, music and local-notification flags
 * into three switch buttons. It then subscribes handlers that write each new switch value straight
 * back to _app, so the flags follow the toggles. It also hides or relabels the optional buttons it
 * finds by path under Shift/Buttons. Presses arrive as string IDs in OnButtonPressed. Known IDs
 * open the about, credits, help or cloud dialogs, external pages or store services, and any other
 * ID falls through to the base class.
 */
using Zenmetor.CoreComponentsLib;
using Zenmetor.FPC;
using Zenmetor.INPUT;
using Zenmetor.Localization;
using Zenmetor.Localization.SecureStorage;
using Zenmetor.Plugins.AZenmetor;
using LitJson;
using UnityEngine;
using AchievementStuff;
using static PlayerData;
using Zenmetor.Plugins.AAds;
using Zenmetor.Plugins.ASocial;
using Zenmetor.UnityBuildSystem;

public class GameMenuDialog : AbstractClosableButtonsDialog
{
	public SwitchButton soundButton;
	public SwitchButton musicButton;
	public SwitchButton notificationButton;
	
	protected override string GetPrefabName()
	{
		return "GameMenuDialog";
	}

	public static GameMenuDialog ShowDialog(App app)
	{
		GameMenuDialog dlg = AbstractDialog.ShowDialog(app, "GameMenu") as GameMenuDialog;
		dlg.Initialize();
		
		return dlg;
	}
		
	private void Initialize()
	{
		// Switches are seeded before the handlers are attached.
		soundButton.switchedON = _app.isSoundsEnabled;
		musicButton.switchedON = _app.isMusicEnabled;
		notificationButton.switchedON = _app.isLNEnabled;
		
		soundButton.OnButtonSwitched += Handle_SoundButtonSwitched;
		musicButton.OnButtonSwitched += Handle_MusicButtonSwitched;
		notificationButton.OnButtonSwitched += Handle_NotificationSwitched;
	
		GameObject gameCenterButton = transform.Find("Shift/Buttons/GameCenterButton").gameObject;	
		if (null != gameCenterButton)
		{
			
			// The game-center button stays visible only when IsBuildAmazon is true, and its label
			// is then set to the localized "Game Circle" string. In every other build it is
			// hidden.
			if (!AJavaTools.Properties.IsBuildAmazon())
			{
				gameCenterButton.SetActiveRecursively(false);
			}
			else
			{
				GameObject _text = UnityUtils.FindChild( gameCenterButton, "Text" );
				
				if (null != _text)
				{
					LocalizationComponent lc = _text.GetComponent< LocalizationComponent >();
					
					if (null != lc)
					{
						lc.SetString(Strings.GetString("Game Circle"));
					}
				}
			}
		}
		// The iCloud button is hidden whenever it is found, whatever the build.
		GameObject iCloudButton = transform.Find("Shift/Buttons/iCloudButton").gameObject;
		if(null != iCloudButton)
		{
			iCloudButton.SetActiveRecursively(false);
		}
		
		GameObject getMoreGamesButton = transform.Find("Shift/Buttons/MoreGamesButton").gameObject;
		// The more-games button stays only when Advertising reports that it is supported.
		if (null != getMoreGamesButton && false == Advertising.IsGetMoreGamesSupported)
		{
			getMoreGamesButton.SetActiveRecursively(false);
		}
	}

	protected override void OnButtonPressed(string buttonID) 
	{
		if (buttonID == "more_games") 
		{
			Advertising.LaunchGetMoreGames();
		} 
		else if (buttonID == "about")
		{
			// IDS_ABOUT_TEXT is used as a format string. Its two slots take the localized app name
			// and BuildInfo.bundleVersion.
			AboutDialog.ShowAboutDialog( _app, Strings.GetString("About"), string.Format( Strings.GetString("IDS_ABOUT_TEXT"), Strings.GetString("Epic Heroes"), BuildInfo.bundleVersion), true );
		}
		else if (buttonID == "privacy")
		{
			// External pages open only when CheckInternetConnection(true) returns true; otherwise
			// the press does nothing here.
			if (_app.CheckInternetConnection(true))
			{
				Application.OpenURL("http://www.studio.example/legal");
			}
		}
		else if (buttonID == "forum")
		{
			if (_app.CheckInternetConnection(true))
			{
				Application.OpenURL("http://forum.studio.example/forumdisplay.php?86-Heroes-of-Destiny-Official-Forums");
			}
		}
		else if (buttonID == "game_center")
		{
			if (_app.CheckInternetConnection(true))
			{
				// Amazon builds show leaderboards and Google builds show achievements; any other
				// build does nothing for this ID.
				if (AJavaTools.Properties.IsBuildAmazon())
				{
					Amazon.ShowLeaderBoards();
				}
				else if (AJavaTools.Properties.IsBuildGoogle())
				{
					PlayGameServices.ShowAchievements();
				}
			}
		}
		else if (buttonID == "credits")
		{
			AboutDialog.ShowAboutDialog( _app, Strings.GetString("Credits"), Strings.GetString("IDS_CREDITS_TEXT"), false );
		}
		else if (buttonID == "help")
		{
			AboutDialog.ShowHelpDialog( _app, Strings.GetString("Help"), Strings.GetString("IDS_HELP_TEXT_ANDROID") );
		}
		else if (buttonID == "iCloud")
		{
			ICloudDialog.TryShowICloudPopup(_app);
		}
		else
		{
			// Unmatched IDs are passed to the base class so its own buttons keep working.
			base.OnButtonPressed(buttonID);
		}
	}
	
	private void Handle_SoundButtonSwitched(bool switcher)
	{
		_app.isSoundsEnabled = switcher;
	}
	
	private void Handle_MusicButtonSwitched(bool switcher)
	{
		_app.isMusicEnabled = switcher;
	}
	
	private void Handle_NotificationSwitched(bool switcher)
	{
		_app.isLNEnabled = switcher;
	}
}
