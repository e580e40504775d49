/*
 * ActionLoop builds a fresh child from an ActionCreator, runs it, waits one frame, and repeats. It
 * finishes when a child is terminated. ActionPlay plays one Animation clip from a normalized start
 * time and finishes when the clip nears the end time or stops playing. In Release, ActionLoop
 * terminates its running child or pending frame wait, and ActionPlay unhooks its update handler.
 */
using UnityEngine;

public class ActionLoop : GameAction
{
    GameAction _childAction;

    ActionWait1Frame _waitAction;

    ActionCreator _actionCreator;

    public ActionLoop(ActionCreator actionCreator)
    {
        _actionCreator = actionCreator;
    }

    public override void Start()
    {
        base.Start();

        // A null argument marks the first run, which starts a child at once without the one-frame
        // wait.
        Handle_Finish(null);
    }

    void Handle_Terminate(GameAction cmd)
    {
        Finish();
    }

    void StartAction()
    {
        _childAction = _actionCreator.CreateAction();
        _childAction.OnTerminate += Handle_Terminate;
        _childAction.OnFinish += Handle_Finish;
        _childAction.Start();
    }

    void Handle_Finish(GameAction cmd)
    {
        if (cmd == null)
        {
            StartAction();
        }
        else
        {
            var frameWait = new ActionWait1Frame();
            _waitAction = frameWait;
            
            frameWait.OnFinish += (obj) =>
            {
                // Ignores the callback when this wait is no longer the current one, for example
                // after Release cleared the field. That stops a new child from starting after the
                // loop has ended.
                if (_waitAction != frameWait) return;
                _waitAction = null;
                StartAction();
            };

            frameWait.Start();
        }
    }

    protected override void Release()
    {
        if (_childAction != null)
        {
            // The handlers are removed before Terminate, so the child's terminate event does not
            // re-enter Handle_Terminate and call Finish.
            if( ActionState.Started <= _childAction.actionState )
            {
                _childAction.OnTerminate -= Handle_Terminate;
                _childAction.OnFinish -= Handle_Finish;
                _childAction.Terminate();
            }
        }

        if (_waitAction != null)
        {
            var wait = _waitAction;
            _waitAction = null;
            if (wait.actionState == ActionState.Started)
            {
                wait.Terminate();
            }
        }
        
        base.Release();
    }
}

public class ActionPlay : GameAction
{
    Animation   _animation;
	string      _clipName;

    float _from;
    float _to;

    public ActionPlay(Animation animation, string clipName, float from, float to)
    {
        _animation = animation;
        _clipName = clipName;
        _from = from;
        _to = to;
    }

    public override void Start()
    {
        base.Start();

        _animation[_clipName].enabled = true;
        _animation[_clipName].normalizedTime = _from;
        // Sample applies the pose at _from straight away, before playback begins.
        _animation.Sample();
        _animation.Play(_clipName);
        
        UnityApplication.Instance().OnUpdate += Update;
    }

    protected override void Release()
    {
        if (actionState == ActionState.Started)
        {
            UnityApplication.Instance().OnUpdate -= Update;
        }
        base.Release();
    }

	public void Update()
	{
		// The 0.99 factor ends the clip slightly early. For _to = 1 it stops once normalizedTime
		// reaches 0.99.
		if(_animation[_clipName].normalizedTime >= _to * 0.99 || !_animation.isPlaying)
		{
            _animation[_clipName].enabled = false;
			_animation.Stop();
			Finish();
		}
	}
}
