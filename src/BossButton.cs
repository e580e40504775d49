using System;
using UnityEngine;

/// <summary>
/// Boss of a head hunter mission block: tapping the boss raises OnBossTapped, tapping its info
/// sign raises OnBossInfoTapped; its look follows the mission's state.
/// </summary>
public class BossButton : MonoBehaviour
{
    public enum State
    {
        LOCKED,
        UNLOCKED,
        COMPLETE,
        COMPLETED = COMPLETE,
    }

    public event Action<BossButton> OnBossTapped;
    public event Action<BossButton> OnBossInfoTapped;

    public ButtonProcessor bossButton;
    public ButtonProcessor infoButton;
    public GameObject frame;

    private Mission _mission;
    private State _state;
    private bool _selected = true;

    public Mission mission
    {
        get { return _mission; }
    }

    public State state
    {
        get { return _state; }
    }

    public bool selected
    {
        get { return _selected; }
        set
        {
            UnityUtils.SetVisible(frame, value);
            _selected = value;
        }
    }

    public void SetMission(Mission mission)
    {
        throw new System.NotImplementedException();
    }

    public void SetState(State state)
    {
        throw new System.NotImplementedException();
    }

    void Awake()
    {
        bossButton.OnButtonPressed += () => LangUtils.InvokeEvent(OnBossTapped, this);
        infoButton.OnButtonPressed += () => LangUtils.InvokeEvent(OnBossInfoTapped, this);
    }
}
