using UnityEngine;

/// <summary>
/// Story dialog of a quest trigger on the map: its lines are shown one after another.
/// </summary>
public class OnMapStoryDialog : AbstractDialog
{
    private string _dialogId;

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
        throw new System.NotImplementedException();
    }

    public void OnBackButtonPressed()
    {
        throw new System.NotImplementedException();
    }
}
