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
    public SimpleSprite portrait;
    public SpriteText titleText;
    public GameObject lockedMark;
    public GameObject completedMark;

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

    /// <summary>
    /// Shows the boss of the mission: its picture (the mission's right image) and the title of
    /// its battle.
    /// </summary>
    public void SetMission(Mission mission)
    {
        _mission = mission;

        Texture2D texture = AssetBundlesUtils.LoadTexture(App.texturesPath + "UIBosses/" + mission.reference.rightImage) as Texture2D;
        portrait.SetTexture(texture);
        portrait.SetUVs(new Rect(0, 0, 1, 1));

        titleText.Text = mission.Battles(0).title;
    }

    /// <summary>
    /// A locked boss shows its lock, a beaten one its mark.
    /// </summary>
    public void SetState(State state)
    {
        _state = state;
        UnityUtils.SetVisible(lockedMark, state == State.LOCKED);
        UnityUtils.SetVisible(completedMark, state == State.COMPLETE);
    }

    void Awake()
    {
        bossButton.OnButtonPressed += () => LangUtils.InvokeEvent(OnBossTapped, this);
        infoButton.OnButtonPressed += () => LangUtils.InvokeEvent(OnBossInfoTapped, this);
    }
}
