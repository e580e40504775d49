/*
 * Shows an OK dialog with localized title and text, reporting that server time is unavailable.
 */
using UnityEngine;

public partial class StandardDialog
{
    public static StandardDialog ShowServerTimeNotAvailableDialog(App app)
    {	
        return ShowOkDialog(app, Zenmetor.Localization.Strings.GetString("IDS_NO_SERVER_TIME_AVAILABLE_TITLE"), Zenmetor.Localization.Strings.GetString("IDS_NO_SERVER_TIME_AVAILABLE_TEXT"));
    }
}
