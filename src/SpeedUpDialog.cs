/*
 * Offers ways to shorten a running global timer identified by _timerId. The player can finish now
 * for hard currency, use a one-hour or full speed-up consumable, or take a free speed-up once
 * little time remains. Show opens the dialog, sets app.onSpeedUp and calls Initialize, which wires
 * the buttons, may run the speed-up currency tutorial grant, builds both currency views and runs
 * Update once. Update then refreshes texts and buttons each time the whole second changes, and
 * closes the dialog when the timer stops or runs out. Successful speed-ups flag a full save and
 * log analytics.
 */
using System;
using System.Linq;
using UnityEngine;
using Zenmetor.Localization;

public class SpeedUpDialog : AbstractDialog
{
    public SpriteText            TimerText;
    public SpriteText            FinishNowText;
    public SpriteText            SpeedUpTextTimeLeft;
    public SpriteText            SpeedUpTextTimeRight;
    public SpriteText            SpeedUpTextTimeFree;

    public UIButton              ButtonFinishNow;
    public UIButton              ButtonLeft;
    public UIButton              ButtonRight;
    public UIButton              CloseButton;

    public GameObject            SpeedUpFinishNowPlate;
    public GameObject            SpeedUpFreePlate;
    public GameObject            ButtonLeftDisablePlate;
    public GameObject            ButtonRightDisablePlate;
    public GameObject            LeftCurrencyAnchor;
    public GameObject            RightCurrencyAnchor;

    public CurrencyViewSimple    leftCurrencyViewSimple;
    public CurrencyViewSimple    rightCurrencyViewSimple;

    /// <summary>
    /// Timer and type ids passed to Show. The timer id addresses every GlobalTimers call, and both
    /// ids go into each analytics log.
    /// </summary>
    private string              _timerId;
    private string              _typeId;

    private SpeedupRef           _speedupFree;
    private TimeSpan             _speedupHourTime;
    private TimeSpan             _speedupFreeTime;
    
    /// <summary>
    /// Last whole-second count the display was refreshed for; -1 makes the first Update refresh.
    /// </summary>
    private int                  _seconds = -1;
    /// <summary>
    /// True once the free speed-up plate has replaced finish-now; the finish-now and right button
    /// handlers branch on it.
    /// </summary>
    private bool                 _freeSpeedUpVisible = true;
    private bool                 _leftButtonEnabled  = true;
    private bool                 _rightButtonEnabled = true;
    /// <summary>
    /// Set by the close handler so that the next Update clears app.onSpeedUp.
    /// </summary>
    private bool                 bWaitAFrame = false;
    
    /// <summary>
    /// Raised after a successful hard or free speed-up with the time applied, the price, the
    /// currency label and whether it was a finish-now. Consumable speed-ups do not raise it.
    /// </summary>
    public event Action<TimeSpan, int, string, bool> OnPerformSpeedUp;
    
    protected override string GetPrefabName() { return "SpeedUpDialog"; }
    
    public static SpeedUpDialog Show(App app, string timerId, string typeId)
    {
        SpeedUpDialog dialog = AbstractDialog.ShowDialog(app, "SpeedUpDialog") as SpeedUpDialog;        
        dialog.Initialize(timerId, typeId);        
        app.onSpeedUp = true;
        return dialog;
    }

    private void SetPressedDelegate(UIButton button, Action action )
    {
        button.GetComponent<ButtonProcessor>().OnButtonPressed += action;
    }

    private void UpdateCurrencyQuantity(CurrencyViewSimple currencyViewSimple, string currencyId)
    {
        var quantity = _app.coreCtx.player.GetCurrency(currencyId);
        currencyViewSimple.SetQuantity(1, quantity);
    }

    /// <summary>
    /// Creates a CurrencyViewSimple under the anchor at zero local position and unit scale, and
    /// shows the player's current balance. The component is handed back through the ref parameter
    /// so the matching field holds it for later quantity updates.
    /// </summary>
    private void AddCurrencyView(GameObject anchor, BaseCurrencyRef currencyRef, ref CurrencyViewSimple currencyViewSimple)
    {
        var currencyViewObject = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "CurrencyViewSimple");
        currencyViewObject.transform.parent = anchor.transform;
        currencyViewObject.transform.localPosition = Vector3.zero;
        currencyViewObject.transform.localScale = Vector3.one;

        currencyViewSimple = currencyViewObject.GetComponent<CurrencyViewSimple>();

        int have = _app.coreCtx.player.GetCurrency(currencyRef.id);

        currencyViewSimple.SetCurrency(currencyRef, 1, have);
    }

    /// <summary>
    /// Acts only when the speedUpCurrency feature version is reported deprecated. It grants the
    /// configured speed-up currencies and records the version so the check stops matching. It then
    /// flags a core save and opens SpeedUpTutorialDialog.
    /// </summary>
    private void TryShowSpeedUpCurrencyTutorial()
    {
        // WA: Feature version indicated flag deprecation.
        if (_app.coreCtx.features.IsVersionDeprecated("speedUpCurrency", _app.conf.features.versions))
        {
            // Add speedup currencies for the tutorial.
            _app.conf.features.speedUpCurrencies.ForEach(pair => {
                _app.coreCtx.player.AddCurrency(pair.amount, pair.id);
            });

            // Deprecate the feature.
            _app.coreCtx.features.SetFeatureVersionByName("speedUpCurrency", _app.conf.features.versions);

            // Save.
            _app.saveFlags.Set(SaveManager.SaveType.Core);


            SpeedUpTutorialDialog.ShowDialog(_app);
        }
    }

    private void Initialize(string timerId, string typeId)
    {
        _timerId = timerId;
        _typeId  = typeId;

        SetPressedDelegate(CloseButton,     OnCloseButtonPressed);
        SetPressedDelegate(ButtonFinishNow, OnFinishNowButtonPressed);
        SetPressedDelegate(ButtonLeft,      OnLeftButtonPressed);
        SetPressedDelegate(ButtonRight,     OnRightButtonPressed);

        UnityUtils.SetVisible(ButtonLeftDisablePlate, false);
        UnityUtils.SetVisible(ButtonRightDisablePlate, false);

        // The left consumable always applies one hour, while the right one applies whatever time
        // is left when pressed.
        _speedupHourTime = new TimeSpan(1,0,0);
        SpeedUpTextTimeLeft.Text = FormatSpeedupTime(_speedupHourTime);
        SpeedUpTextTimeRight.Text = Strings.GetString("IDS_SPEEDUP_FULL_TIME_LABEL");

        _speedupFree = GetFreeSpeedup();
        // Free speed-up seconds are converted to ticks: 300 seconds gives 3,000,000,000 ticks, a
        // five-minute span.
        _speedupFreeTime = new TimeSpan(_speedupFree.seconds * TimeSpan.TicksPerSecond);

        SpeedUpTextTimeFree.Text = FormatSpeedupTime(_speedupFreeTime);

        _freeSpeedUpVisible = false;
        UnityUtils.SetVisible(SpeedUpFreePlate, false);
        UnityUtils.SetVisible(SpeedUpFinishNowPlate, true);

        // The tutorial grant runs before the currency views are built, so their balances already
        // include the granted amounts.
        TryShowSpeedUpCurrencyTutorial();

        AddCurrencyView(LeftCurrencyAnchor, Reference.Get<SpeedUpCurrencyRef>("currency_speedup_1h"), ref leftCurrencyViewSimple);
        AddCurrencyView(RightCurrencyAnchor, Reference.Get<SpeedUpCurrencyRef>("currency_speedup_full"), ref rightCurrencyViewSimple);

        // Calling Update here fills the timer and price texts and sets _seconds before the open
        // event logs it.
        Update();

        GameAnalytics.Log_SPEEDUP_DIALOGUE_OPEN(_typeId, _timerId, _seconds);
    }

    /// <summary>
    /// Once the time left drops below the free speed-up span, shows the free plate instead of
    /// finish-now and disables both consumable buttons. Nothing in this method reverses that.
    /// </summary>
    private void UpdateButtons(TimeSpan timeLeft)
    {
        if ( timeLeft < _speedupFreeTime )
        {
            if ( !_freeSpeedUpVisible )
            {
                _freeSpeedUpVisible = true;
                UnityUtils.SetVisible(SpeedUpFreePlate, true);
                UnityUtils.SetVisible(SpeedUpFinishNowPlate, false);
            }
            SetDisabled(ButtonRight, ButtonRightDisablePlate, ref _rightButtonEnabled);
            SetDisabled(ButtonLeft,  ButtonLeftDisablePlate,  ref _leftButtonEnabled);
        }
    }

    /// <summary>
    /// Disables the button and shows its plate only on the first call; after that the ref flag
    /// makes later calls do nothing.
    /// </summary>
    private void SetDisabled(UIButton button, GameObject disablePlate, ref bool enabled)
    {
        if (enabled)
        {
            button.SetControlState(UIButton.CONTROL_STATE.DISABLED, true);
            UnityUtils.SetVisible(disablePlate, true);
            enabled = false;
        }
    }

    string FormatSpeedupTime(TimeSpan time)
    {
        return GlobalTimers.GetStringByTimeSpan(time, GlobalTimers.TimeFormat.XX_UNITS);
    }

    // ================================= Controlls ================================= //

    private void OnCloseButtonPressed()
    {
        bWaitAFrame = true;
        CloseDialog();
    }

    /// <summary>
    /// Finish-now charges the hard price for the exact time left and closes the dialog on success.
    /// In free mode it applies the free span at price 0, keeps the dialog open and resets the
    /// plates to the finish-now look.
    /// </summary>
    private void OnFinishNowButtonPressed()
    {
        if (!_freeSpeedUpVisible)
        {
            TimeSpan timeLeft = _app.globalTimers.TimeLeft(_timerId);
            int price = CalculateFinishNowPrice(timeLeft);
            if (PerformSpeedup(timeLeft, "hard", price, true))
            {
                CloseDialog();
            }
        }
        else
        {
            PerformSpeedup(_speedupFreeTime, "soft", 0, false);

            //  Making sure we show full price
            UnityUtils.SetVisible(SpeedUpFinishNowPlate, true);
            UnityUtils.SetVisible(SpeedUpFreePlate, false);
        }
    }

    private void OnLeftButtonPressed()
    {
        // The result is not checked; the balance view is refreshed either way.
        PerformSpeedupByCurrency(_speedupHourTime, 1, "currency_speedup_1h", false);
        UpdateCurrencyQuantity(leftCurrencyViewSimple, "currency_speedup_1h");
    }

    private void OnRightButtonPressed()
    {
        // Does nothing while the free speed-up is showing, which is also when UpdateButtons has
        // disabled this button.
        if (!_freeSpeedUpVisible)
        {
            TimeSpan timeLeft = _app.globalTimers.TimeLeft(_timerId);
            PerformSpeedupByCurrency(timeLeft, 1, "currency_speedup_full", true);
            UpdateCurrencyQuantity(rightCurrencyViewSimple, "currency_speedup_full");
        }
    }


    /// <summary>
    /// Rejects timers whose duration is zero or TimeSpan.MinValue. Otherwise
    /// StandardDialog.CanBuyDialog decides whether the purchase goes ahead, with the Speed Up label
    /// only for hard currency. On success the timer is sped up, marked free when the price is 0,
    /// and a full save is flagged.
    /// </summary>
    private bool PerformSpeedup(TimeSpan time, string currency, int price, bool wasFinishNow)
    {
        bool isHard = currency == "hard";

        TimeSpan timerDuration = _app.globalTimers.GetTimerDuration(_timerId);
        if (timerDuration.Ticks == 0 || timerDuration == TimeSpan.MinValue)
        {
            return false;
        }

        string dialogText = string.Empty;
        if (isHard)
        {
            dialogText = "Speed Up";
        }

        if (StandardDialog.CanBuyDialog(_app, isHard, price, dialogText))
        {
            _app.globalTimers.SpeedupTimer(_timerId, time, price == 0);

            _app.saveFlags.Set(SaveManager.SaveType.All);

            if (price != 0) // don't log free speedups
            {
                GameAnalytics.Log_SPEEDUP_USED(_typeId, _timerId, _seconds, price);
            }

            LangUtils.InvokeEvent(OnPerformSpeedUp, time, price, currency, wasFinishNow);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Uses the same duration guard as PerformSpeedup. When the player can spend the amount, the
    /// timer is sped up as a paid speed-up and the amount is removed by adding its negative.
    /// </summary>
    private bool PerformSpeedupByCurrency(TimeSpan time, int amount, string currencyId, bool wasFinishNow)
    {
        TimeSpan timerDuration = _app.globalTimers.GetTimerDuration(_timerId);
        if (timerDuration.Ticks == 0 || timerDuration == TimeSpan.MinValue)
        {
            return false;
        }

        if (StandardDialog.CanSpendCurrencyDialog(_app, amount, currencyId))
        {
            _app.globalTimers.SpeedupTimer(_timerId, time, false);

            _app.coreCtx.player.AddCurrency(-amount, currencyId);

            _app.saveFlags.Set(SaveManager.SaveType.All);

            GameAnalytics.Log_SPEEDUP_CONSUMABLE_USED(_typeId, _timerId, _seconds, currencyId);

            return true;
        }

        return false;
    }

    private SpeedupRef GetFreeSpeedup()
    {
        return _app.coreCtx.GetFreeSpeedup();
    }

    private SpeedupRef GetSpeedupRef(TimeSpan time)
    {
        return _app.coreCtx.GetSpeedupRef(time);
    }

    private int CalculateFinishNowPrice(TimeSpan timeLeft)
    {
        return _app.coreCtx.CalculateFinishNowPrice(timeLeft);
    }

    /// <summary>
    /// Runs every frame and also once from Initialize. Escape closes the dialog unless the tutorial
    /// is active.
    /// </summary>
    private void Update()
    {
        if (bWaitAFrame)
        {
            bWaitAFrame = false;
            _app.onSpeedUp = false;
        }

        if (Input.GetKeyUp(KeyCode.Escape) && !_app.coreCtx.isTutorial)
        {
            OnCloseButtonPressed();
        }

        bool finished;
        GlobalTimers timers = _app.globalTimers;
        TimerState state = timers.CheckTimer(_timerId, out finished);
        if (state == TimerState.STARTED)
        {
            TimeSpan timeLeft = timers.TimeLeft(_timerId);
            if (timeLeft.Ticks > 0)
            {
                // Floored to whole seconds so the texts refresh once per second: 90.7 seconds left
                // becomes 90, and nothing updates again until it reaches 89.
                int seconds = Mathf.FloorToInt((float)timeLeft.TotalSeconds);
                if(_seconds != seconds)
                {
                    _seconds = seconds;
                    int price = CalculateFinishNowPrice(timeLeft);
                    FinishNowText.Text = price.ToString();
                    TimerText.Text = GlobalTimers.GetStringByTimeSpan(timeLeft, GlobalTimers.TimeFormat.DD_HH_MM_SS);

                    UpdateButtons(timeLeft);
                }
            }
            else
            {
                // A started timer with no time left, or any state other than STARTED, closes the
                // dialog.
                CloseDialog();
            }
        }
        else
        {
            CloseDialog();
        }
    }
}
