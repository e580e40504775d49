using System;
using System.Collections.Generic;

/// <summary>
/// Base of every game action. Start runs it, Finish ends it normally and raises OnFinish,
/// Terminate stops it from outside and raises OnTerminate. Both call Release once, while the
/// state still tells whether Start was reached, so an override can undo only what Start did.
/// Children added with AddChild are terminated when the action is released.
/// </summary>
public class GameAction
{
    public event Action<GameAction> OnFinish;
    public event Action<GameAction> OnTerminate;

    private ActionState _actionState = ActionState.Nothing;
    private List<GameAction> _children;

    public ActionState actionState
    {
        get { return _actionState; }
        private set { _actionState = value; }
    }

    public virtual void Start()
    {
        actionState = ActionState.Started;
    }

    /// <summary>
    /// Does nothing on an action that has already finished or been terminated; an action that
    /// never started is released and marked terminated.
    /// </summary>
    public virtual void Terminate()
    {
        if (actionState >= ActionState.Finished)
            return;

        Release();
        actionState = ActionState.Terminated;

        if (OnTerminate != null)
            OnTerminate(this);
    }

    /// <summary>
    /// A plain action has nothing of its own to pause; the call goes on to its children.
    /// </summary>
    public virtual void Pause()
    {
        if (_children != null)
            _children.ForEach(c => c.Pause());
    }

    public virtual void Resume()
    {
        if (_children != null)
            _children.ForEach(c => c.Resume());
    }

    /// <summary>
    /// A second Finish, or a Finish after Terminate, does nothing.
    /// </summary>
    protected void Finish()
    {
        if (actionState >= ActionState.Finished)
            return;

        Release();
        actionState = ActionState.Finished;

        if (OnFinish != null)
            OnFinish(this);

        // A handler may have started the action again.
        if (actionState == ActionState.Finished)
            actionState = ActionState.Released;
    }

    /// <summary>
    /// Finishes this action when another one finishes, e.g. subscribed to its OnFinish.
    /// </summary>
    protected void Finish(GameAction cmd)
    {
        Finish();
    }

    /// <summary>
    /// The child is terminated when this action is released, unless it has ended by then.
    /// </summary>
    protected void AddChild(GameAction child)
    {
        if (_children == null)
            _children = new List<GameAction>();

        _children.Add(child);
    }

    /// <summary>
    /// Called once from Finish or Terminate before the state changes. Overrides undo what Start
    /// set up and then call the base.
    /// </summary>
    protected virtual void Release()
    {
        if (_children == null)
            return;

        List<GameAction> children = _children;
        _children = null;
        children.ForEach(c => c.Terminate());
    }
}
