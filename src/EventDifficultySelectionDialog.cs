using System;
using UnityEngine;

/// <summary>
/// Choice of the difficulty of an event; OnDifficultySelected gets the chosen one.
/// </summary>
public class EventDifficultySelectionDialog : AbstractDialog
{
    public event Action<int> OnDifficultySelected;

    protected override string GetPrefabName() { return "EventDifficultySelectionDialog"; }

    public static EventDifficultySelectionDialog ShowDialog(App app, GameEvent gameEvent)
    {
        EventDifficultySelectionDialog dialog = ShowDialog(app, "EventDifficultySelectionDialog") as EventDifficultySelectionDialog;
        dialog.Initialize(gameEvent);
        return dialog;
    }

    private void Initialize(GameEvent gameEvent)
    {
        throw new System.NotImplementedException();
    }
}
