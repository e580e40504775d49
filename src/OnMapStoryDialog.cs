using UnityEngine;
using Zenmetor.Localization;

/// <summary>
/// Story dialog of a quest trigger on the map: its lines are shown one after another.
/// </summary>
public class OnMapStoryDialog : AbstractDialog
{
    public SpriteText lineText;

    /// <summary>
    /// A tap shows the next line; after the last one the dialog closes.
    /// </summary>
    public UIButton   continueButton;

    private string _dialogId;
    private int    _lineIndex;

    protected override string GetPrefabName() { return "OnMapStoryDialog"; }

    public static OnMapStoryDialog Show(App app, string dialogId)
    {
        OnMapStoryDialog dialog = ShowDialog(app, "OnMapStoryDialog") as OnMapStoryDialog;
        dialog._dialogId = dialogId;
        return dialog;
    }

    /// <summary>
    /// Shows the first line of the story.
    /// </summary>
    public void StartDialog()
    {
        _app.onMapStoryDialogShown = true;
        continueButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnContinueButtonPressed;

        _lineIndex = 0;
        ShowLine();
    }

    /// <summary>
    /// The back key skips the rest of the story; having closed a dialog, it holds back the exit
    /// prompt for this frame.
    /// </summary>
    public void OnBackButtonPressed()
    {
        FinishDialog();
        _app.CurrentDialogClosed = true;
    }

    private void OnContinueButtonPressed()
    {
        _lineIndex++;
        ShowLine();
    }

    /// <summary>
    /// Shows the line at the current index; past the last line the story ends.
    /// </summary>
    private void ShowLine()
    {
        string line = GetLine(_lineIndex);
        if (line == null)
        {
            FinishDialog();
            return;
        }

        lineText.Text = line;
    }

    /// <summary>
    /// The lines of a story are the strings "&lt;dialog id&gt;_1", "&lt;dialog id&gt;_2" and on. The
    /// string tables give back the id itself for an id they lack, which marks the end.
    /// </summary>
    private string GetLine(int index)
    {
        string lineId = _dialogId + "_" + (index + 1);
        string line = Strings.GetString(lineId);
        return line == lineId ? null : line;
    }

    private void FinishDialog()
    {
        _app.onMapStoryDialogShown = false;
        CloseDialog();
    }
}
