/*
 * Base class for event dialogs that binds a dialog to one game event and the day of the week it
 * was opened on. Initialize must run first: it stores both values and wires the buttons. Each
 * event action goes through IsEventValid, which fails once the event manager moves to another
 * event or the day changes. Update runs the same check every frame and closes the dialog the first
 * time it fails. Subclasses can override UpdateTokensLabel, which runs after the event shop
 * closes.
 */
using Logic;
using System.Collections.Generic;
using Zenmetor.Plugins.AChallenges;
using System;

public abstract class AbstractEventDialog : AbstractClosableButtonsDialog
{
    protected GameEvent _gameEvent;

    public List<UnityEngine.GameObject> difficultyStars = new List<UnityEngine.GameObject>();

    public ButtonProcessor shopButton;
    public ButtonProcessor howToPlayButton;
    public ButtonProcessor changeDifficultyButton;
    public ButtonProcessor challengeButton;

    public SpriteText DEBUG_Info;

    private System.DayOfWeek _currentDayOfWeek;
    private bool _closed;

    /// <summary>
    /// Resolves the event's first currency entry, so it needs Initialize to have run and at least
    /// one entry in eventCurrencies.
    /// </summary>
    public EventCurrencyRef currencyRef
    {
        get
        {
            return Reference.Get<EventCurrencyRef>(_gameEvent.eventRef.eventCurrencies[0]);
        }
    }

    /// <summary>
    /// The shop, how-to-play and difficulty buttons are optional and null-checked, but
    /// challengeButton and DEBUG_Info are used directly and must be assigned.
    /// </summary>
    protected virtual void Initialize(GameEvent gameEvent)
    {
        _gameEvent = gameEvent;
        // Day snapshot read by IsEventValid, so a dialog left open across midnight stops acting
        // and then closes.
        _currentDayOfWeek = TimeHelper.GetCurrentDayOfTheWeek();
        if (shopButton != null)
        {
            shopButton.OnButtonPressed += Handle_ShopButtonPressed;
        }
        if (howToPlayButton != null)
        {
            howToPlayButton.OnButtonPressed += Handle_HowToPlayButtonPressed;
        }
        if (changeDifficultyButton != null)
        {
            changeDifficultyButton.OnButtonPressed += Handle_ChangeDifficultyButtonPressed;
        }
        challengeButton.OnButtonPressed += Handle_ChallengeButtonPressed;
        // The challenge button stays visible only when the social handler reports that challenges
        // are supported.
        UnityUtils.SetVisible(challengeButton.gameObject, _app.socialHandler.ChallengesSupported(_app));
        DEBUG_Info.Text = string.Empty;
    }

    private void Handle_ShopButtonPressed()
    {
        if (IsEventValid())
        {
            EventShopDialog shopDialog = EventShopDialog.ShowDialog(_app, _gameEvent.GetStore(), currencyRef);
            // Refreshes the token label once the shop closes, so it shows the balance after any
            // purchases.
            shopDialog.OnDialogClosed += Handle_EventShopClosed;
        }
    }

    private void Handle_EventShopClosed()
    {
        UpdateTokensLabel();
    }

    /// <summary>
    /// Empty hook; subclasses that show a token count override it.
    /// </summary>
    protected virtual void UpdateTokensLabel()
    {
    }

    protected void Handle_HowToPlayButtonPressed()
    {
        if (IsEventValid())
        {
            ShowHowToPlay(_app, _gameEvent);
        }
    }

    protected bool IsEventValid()
    {
        // Both parts must hold; for example, a dialog opened on Monday for the current event
        // returns false on Tuesday even if the event is unchanged.
        return _gameEvent == _app.coreCtx.gameEventManager.currentEvent && _currentDayOfWeek == TimeHelper.GetCurrentDayOfTheWeek();
    }

    protected void Handle_ChangeDifficultyButtonPressed()
    {
        if (IsEventValid())
        {
            EventDifficultySelectionDialog difficultyDialog = EventDifficultySelectionDialog.ShowDialog(_app, _gameEvent);
            difficultyDialog.OnDifficultySelected += Handle_DifficultyChanged;
        }
    }

    protected virtual void Handle_ChallengeButtonPressed()
    {
        // Unlike the other handlers, this one checks only the internet connection and not
        // IsEventValid.
        if(_app.CheckInternetConnection(true))
        {
            ChallengesPlayersDialog.ShowPlayersDialog(_app, _gameEvent.type, 0);
        }
    }

    /// <summary>
    /// Returns null for any event type other than the two handled here.
    /// </summary>
    public static AbstractDialog ShowHowToPlay(App app, GameEvent gameEvent)
    {
        AbstractDialog retDialog = null;
        switch (gameEvent.type)
        {
            case GameEventType.DUNGEON_KEEPER:
                retDialog = DungeonKeeperInfoDialog.ShowDialog(app, gameEvent);
                break;
            case GameEventType.HEADHUNTER:
                retDialog = HeadHunterInfoDialog.ShowDialog(app, gameEvent);
                break;
        }
        return retDialog;
    }

    /// <summary>
    /// Only the star whose index equals newDifficulty is shown; with 4 stars and newDifficulty 2,
    /// only the third is visible, and an out-of-range value hides all of them.
    /// </summary>
    protected virtual void Handle_DifficultyChanged(int newDifficulty)
    {
        if(IsEventValid())
        {
            int currentStars=0;
            foreach (var elem in difficultyStars)
            {
                UnityUtils.SetVisible(elem, currentStars == newDifficulty);
                ++currentStars;
            }
        }
    }

    private void Update()
    {
        // _closed makes sure CloseDialog is called only once, even though the check repeats every
        // frame.
        if(!IsEventValid() && !_closed)
        {
            CloseDialog();
            _closed = true;
        }
    }
}
