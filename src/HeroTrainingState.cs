using System;

/// <summary>
/// Tracks a hero's training timer. Update() must be called to refresh the state; GetState only
/// reads cached flags.
/// </summary>
public class HeroTrainingState
{
    public enum State
    {
        NEED_TRAINING,
        TRAINING,
        TRAINING_COMPLETE,
        UNAVAILABLE,
        UNDEFINED
    }

    public HeroTrainingState(Hero hero, App app)
    {
        this._hero = hero;
        this._app = app;
        this._timerId = this._hero.trainingTimerId;
    }

    public State GetState()
    {
        // The hero's own training flag takes precedence over the timer results.
        if (this._hero.training == Hero.TrainingState.UNDEF)
        {
            return State.UNDEFINED;
        }
        if (this._hero.training == Hero.TrainingState.NEED)
        {
            return State.NEED_TRAINING;
        }
        if (this._trainingComplete)
        {
            return State.TRAINING_COMPLETE;
        }
        if (this._timerPresentButUnavailable)
        {
            return State.UNAVAILABLE;
        }
        return State.TRAINING;
    }

    public TimeSpan timeLeft { get; private set; }

    public void Update()
    {
        // Completion is sticky. Once complete, the timer is no longer polled and timeLeft stays at
        // its last value.
        if (this._trainingComplete)
        {
            return;
        }
        this._timerPresentButUnavailable = false;
        bool isTimerFinished;
        TimerState state = this._app.globalTimers.CheckTimer(this._timerId, out isTimerFinished);
        if (state == TimerState.OK)
        {
            this.timeLeft = this._app.globalTimers.TimeLeft(this._timerId);
            this._trainingComplete = isTimerFinished;
        }
        else if (state == TimerState.NotPresent)
        {
            // A missing timer is treated as finished training.
            this._trainingComplete = true;
        }
        else if (state == TimerState.PresentButUnavailable)
        {
            this._timerPresentButUnavailable = true;
        }
    }

    private App _app;

    private Hero _hero;

    private bool _trainingComplete;

    private bool _timerPresentButUnavailable;

    private string _timerId;
}
