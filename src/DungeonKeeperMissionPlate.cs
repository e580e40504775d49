using System;
using UnityEngine;
using Zenmetor.Localization;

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
    public SpriteText titleText;
    /// <summary>
    /// The medals the battle gives at the event's difficulty, or the day a locked mission opens.
    /// </summary>
    public SpriteText infoText;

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
        _mission = mission;
        _currentState = isUnlocked ? State.Available : State.Locked;

        BattleRef battle = mission.Battles(0);
        titleText.Text = battle.title;

        if (isUnlocked)
        {
            // The event's medals of the battle, times the multiplier of the event's difficulty.
            int medals = 0;
            foreach (PlayerData.Currency currency in battle.lootConf.lootCurrencies)
            {
                if (currency.refId == gameEvent.eventRef.eventCurrencies[0])
                {
                    float multiplier = gameEvent.eventRef.currencyMultipliers[gameEvent.GetSpecific().subTierDifficulty];
                    medals += Mathf.CeilToInt(currency.amount * multiplier);
                }
            }
            infoText.Text = Strings.GetStringFormat("IDS_DUNGEON_KEEPER_MISSION_REWARD", medals);
        }
        else
        {
            DayOfWeek unlockDay = app.coreCtx.gameEventManager.EventDayToWeekDay(unlockEventDayIndex);
            infoText.Text = Strings.GetStringFormat("IDS_DUNGEON_KEEPER_MISSION_LOCKED", Strings.GetString("IDS_ON_" + unlockDay.ToString()));
        }
        startButton.buttonEnebled = isUnlocked;
    }

    void Awake()
    {
        startButton.OnButtonPressed += () => LangUtils.InvokeEvent(OnMissionStartTaped, this);
    }
}
