/*
 * Starts a Loader for a named level and finishes this action when the loader event chosen by
 * WaitType fires.
 */
using UnityEngine;

public class ActionLoadLevel : GameAction
{
    /// <summary>
    /// WAIT_BOTH has no case of its own and falls to the default branch, which waits for the
    /// loader's OnFinish event.
    /// </summary>
    public enum WaitType
    {
        WAIT_SCENE,
        WAIT_CONTEXT,
        WAIT_BOTH
    }
    private WaitType _waitType;
    private string _levelName;
    private IContextAsyncOperation _contextProgress;
    private bool _hideSplash;

    public ActionLoadLevel(string levelName, IContextAsyncOperation contextProgress, WaitType waitType, bool hideSplash)
    {
        _levelName = levelName;
        _contextProgress = contextProgress;
        _waitType = waitType;
        _hideSplash = hideSplash;
    }

    public override void Start()
    {
        base.Start();
        Loader loader = new Loader(_levelName, _contextProgress, _hideSplash);
        switch (_waitType)
        {
            case WaitType.WAIT_SCENE:
                // Handlers are attached before loader.Start, so an event raised inside Start still
                // reaches them.
                loader.OnSceneDone += Finish;
                break;
            case WaitType.WAIT_CONTEXT:
                loader.OnContextDone += Finish;
                break;
            default:
                loader.OnFinish += (GameAction cmd) => { Finish(); };
                break;
        }
        loader.Start();
    }
}
