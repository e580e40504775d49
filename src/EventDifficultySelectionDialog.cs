using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Localization;

/// <summary>
/// Choice of the difficulty of an event; OnDifficultySelected gets the chosen one. There is one
/// button a difficulty the event has a currency multiplier for (the n-th button, difficulty n),
/// labelled with that multiplier; the choice is the event's difficulty from then on.
/// </summary>
public class EventDifficultySelectionDialog : AbstractDialog
{
    public event Action<int> OnDifficultySelected;

    public List<ButtonProcessor> difficultyButtons = new List<ButtonProcessor>();
    public List<SpriteText> multiplierLabels = new List<SpriteText>();

    private GameEvent _gameEvent;

    protected override string GetPrefabName() { return "EventDifficultySelectionDialog"; }

    public static EventDifficultySelectionDialog ShowDialog(App app, GameEvent gameEvent)
    {
        EventDifficultySelectionDialog dialog = ShowDialog(app, "EventDifficultySelectionDialog") as EventDifficultySelectionDialog;
        dialog.Initialize(gameEvent);
        return dialog;
    }

    private void Initialize(GameEvent gameEvent)
    {
        _gameEvent = gameEvent;
        float[] multipliers = _gameEvent.eventRef.currencyMultipliers;

        for (int i = 0; i < difficultyButtons.Count; i++)
        {
            // Difficulties the event has no multiplier for are not offered.
            bool offered = i < multipliers.Length;
            UnityUtils.SetVisible(difficultyButtons[i].gameObject, offered);
            if (!offered)
            {
                continue;
            }

            multiplierLabels[i].Text = Strings.GetStringFormat("IDS_EVENT_DIFFICULTY_MULTIPLIER", multipliers[i]);
            int difficulty = i;
            difficultyButtons[i].OnButtonPressed += () => Handle_DifficultyButtonPressed(difficulty);
        }
    }

    /// <summary>
    /// The event takes the difficulty (and is saved with it); the dialog closes before the
    /// listeners hear of the choice.
    /// </summary>
    private void Handle_DifficultyButtonPressed(int difficulty)
    {
        _gameEvent.GetSpecific().subTierDifficulty = difficulty;
        _app.saveFlags.Set(SaveManager.SaveType.Core);

        CloseDialog();
        LangUtils.InvokeEvent(OnDifficultySelected, difficulty);
    }
}
