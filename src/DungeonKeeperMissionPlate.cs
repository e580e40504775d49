using System;
using UnityEngine;

/// <summary>
/// Mission of the dungeon keeper event: its boss, state and start button, which raises
/// OnMissionStartTaped.
/// </summary>
public class DungeonKeeperMissionPlate : MonoBehaviour
{
    public enum State
    {
        Locked,
        Available,
    }

    public event Action<DungeonKeeperMissionPlate> OnMissionStartTaped;

    public ButtonProcessor startButton;

    private Mission _mission;
    private State _currentState;

    public State currentState
    {
        get { return _currentState; }
    }

    public Mission GetMission()
    {
        return _mission;
    }

    /// <summary>
    /// Shows the mission; a locked one tells on which day of the event it unlocks.
    /// </summary>
    public void SetContent(Mission mission, App app, GameEvent gameEvent, bool isUnlocked, int unlockEventDayIndex)
    {
        throw new System.NotImplementedException();
    }

    void Awake()
    {
        startButton.OnButtonPressed += () => LangUtils.InvokeEvent(OnMissionStartTaped, this);
    }
}
