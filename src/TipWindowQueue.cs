/*
 * A FIFO queue of tip profiles, where _queue[0] is always the tip being shown. Adding to an empty
 * queue starts that tip at once. When its ShowTipAction finishes, the head is removed and the next
 * tip starts. Initialize must provide the App before the first tip is added, because ShowTipWindow
 * reads _app directly.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class TipWindowQueue : MonoBehaviour 
{
	public class Profile
	{
		public ShowTipAction.Profile profile;
		public Action callback;
	}
	private App _app;
	private List<Profile> _queue = new List<Profile>();
	
	public void Initialize(App app)
	{
		_app = app;
	}
	
	private void Hadle_TipActionFinished()
	{
		// After OnDestroy clears _app, finish callbacks no longer advance the queue.
		if( (null != _app) && (0 < _queue.Count) )
		{
			_queue.RemoveAt(0);
			
			if(0 < _queue.Count)
			{
				ShowTipWindow(_queue[0].profile, _queue[0].callback);
			}
		}
	}
	
	private void ShowTipWindow(ShowTipAction.Profile profile, Action callback)
	{
		ShowTipAction tipAction = new ShowTipAction(_app, profile);
		if(callback != null)
            tipAction.actionFinished += callback;
	    // The caller's callback is subscribed before the queue's own handler.
	    tipAction.actionFinished += Hadle_TipActionFinished;
        // The action is added to the map's view actions only when the map context has started, but
        // Start runs in either case.
        if (_app.mapCtx.started) 
            _app.mapCtx.viewActions.Add(tipAction);
		tipAction.Start();
	}

	public void AddProfileToQueue(ShowTipAction.Profile profile, Action callback)
	{
		if(_queue.Count == 0)
		{
			ShowTipWindow(profile, callback);
		}
		// The profile is appended even when it is shown immediately, so it occupies _queue[0]
		// until its finish handler removes it.
		_queue.Add(new Profile{profile = profile, callback = callback});
	}
	
	private void Update()
	{
	}
	
	public bool IsEmpty ()
	{
		return _queue.Count == 0;
	}
	
	private void OnDestroy()
	{
		_app = null;
	}
	
}
