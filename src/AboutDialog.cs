/*
 * Shows a scrolling text dialog with a title and a body made of the given text, the version name,
 * the build tag and any plugin licences. Two public entry points choose the prefab and whether a
 * hidden tap sequence may later replace the body with build information. The body SpriteText is
 * moved into a new list item container that is added to the scroll list. The list camera is
 * refreshed after every text change.
 */
using UnityEngine;

/// <summary>
/// About dialog.
/// </summary>
public class AboutDialog : AbstractClosableButtonsDialog
{
    public SpriteText titleText;
    public UIScrollList scrollList;
    public SpriteText text;

    /// <summary>
    /// Set once in ShowDialog; without it the secret tap sequence never changes the text.
    /// </summary>
    private bool _openSecret;
    /// <summary>
    /// Tap counter for the secret sequence, starting at 0 and never reset.
    /// </summary>
    private int _secret;

    protected override string GetPrefabName()
    {
        return "AboutDialog";
    }

    public static AboutDialog ShowAboutDialog(App app, string localizedTitle, string localzedText, bool openSecret)
    {
        return ShowDialog(app, localizedTitle, localzedText, "AboutDialog", openSecret);
    }

    public static AboutDialog ShowHelpDialog(App app, string localizedTitle, string localzedText)
    {
        return ShowDialog(app, localizedTitle, localzedText, "HelpDialog", false);
    }

    /// <summary>
    /// Shared builder. The prefab must carry an AboutDialog component, because the result of the
    /// cast is used without a null check.
    /// </summary>
    private static AboutDialog ShowDialog(App app, string localizedTitle, string localzedText, string prefabName, bool openSecret)
    {
        AboutDialog d = AbstractDialog.ShowDialog(app, prefabName) as AboutDialog;

        // The text object is moved under this new container so the scroll list can hold it as a
        // single item.
        GameObject container = new GameObject("Container");
        UIListItemContainer c = container.AddComponent<UIListItemContainer>();

        d.titleText.Text = localizedTitle;

        d.text.transform.parent = container.transform;
        d.text.transform.localPosition = Vector3.zero;
        // The version name is appended straight after the localized text with no separator, and a
        // space goes before the build tag.
        d.text.Text = localzedText + AJavaTools.GameInfo.GetVersionName() + " " + AJavaTools.Properties.GetBuildTag();

        string pluginLicenses = Zenmetor.Plugins.AJavaTools_Private.Licensing.GetPluginsLicenses();

        // Licences are added only when the string is non-empty, after a blank line.
        if (pluginLicenses.Length > 0)
        {
            d.text.Text += "\n\n" + pluginLicenses;
        }

        // The container is added to the list first, then scanned for its children, and only then
        // is the list camera refreshed.
        d.scrollList.AddItem(c);
        c.ScanChildren();
        d.scrollList.UpdateCamera();

        d._openSecret = openSecret;

        return d;
    }

    private void OnSecretButton1Tap()
    {
        _secret += 1;
    }

    /// <summary>
    /// Only the sequence count 2 then tripling reaches 6. Starting from 0, two taps on button 1
    /// give 2 and one tap here gives 6. A tap here while the count is 0 leaves it at 0.
    /// </summary>
    private void OnSecretButton2Tap()
    {
        _secret *= 3;
        if (_secret == 6 && _openSecret)
        {
            text.Text = BuildInfoText.Get(true);
            // The body text has changed, so the scroll list camera is refreshed again.
            scrollList.UpdateCamera();
        }
    }
}
