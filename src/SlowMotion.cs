/*
 * Drives Time.timeScale over real time in three phases: a ramp from the starting scale to
 * FactorIn, a hold, and a ramp to FactorOut. While a config is active, Update is subscribed to the
 * application's OnUpdate. Auto mode has a fixed Duration. Dynamic mode starts with Duration -1,
 * which holds indefinitely, until StopDynamicSloMo sets a finite end timeOut seconds from now.
 * Clearing _cfg, whether by finishing or by Reset, makes the next Update unsubscribe itself.
 */
using System;
using UnityEngine;

[Serializable]
public class SlowMotion
{
	[Serializable]
	public class Config                                  
	{
		/// <summary>
		/// TimeIn and TimeOut are ramp lengths in real seconds, and Duration is the total length. A
		/// negative Duration means no end.
		/// </summary>
		public float TimeIn;                         
		public float TimeOut;
		public float FactorIn;
		public float FactorOut;
		public float Duration; 
	}

	public System.Collections.Generic.List<Config> typicalConfigs = new System.Collections.Generic.List<Config>();

	Config _cfg = null;
	float _timeStarted;
	float _currentTimeScale;
	float _startingTimeScale;
	App _app;

	public void Init(App app)
	{
		_cfg = null;
		_app = app;
		_currentTimeScale = 1.0f;
	}

	/// <summary>
	/// The current scale and the real-time clock are captured here, so the ramp-in starts from
	/// whatever scale is active, not necessarily 1.
	/// </summary>
	void Start()
	{
		if (_cfg == null) return;        
		_startingTimeScale = Time.timeScale;
		_timeStarted = Time.realtimeSinceStartup;

        UnityApplication.Instance().OnUpdate += Update;
	}

	public void StartAutoSloMo(Config config)
	{
		_cfg = config;       
		
		// Stretches both ramps proportionally to fill a longer Duration, leaving no hold. Example:
		// TimeIn 1, TimeOut 1 and Duration 4 give scale 2, so both ramps become 2 s. The passed
		// Config is changed in place, so an entry in typicalConfigs keeps its stretched values.
		if (_cfg.Duration > _cfg.TimeIn + _cfg.TimeOut)
		{
			float scale = _cfg.Duration / (_cfg.TimeIn + _cfg.TimeOut);
			_cfg.TimeIn *= scale;
			_cfg.TimeOut *= scale;
		}
		Start();
	}

	public void StartSloMoTypical(int index)
	{
		if (index >= typicalConfigs.Count || index < 0) return;
		StartAutoSloMo(typicalConfigs[index]);
	}
	
	public void StartTypicalDynamicSloMo(int index)
	{
		if (index < 0 || index >= typicalConfigs.Count) return;
		StartDynamicSloMo(typicalConfigs[index].TimeIn, typicalConfigs[index].FactorIn);
	}

	public void StartDynamicSloMo(float timeIn, float factorIn)  // here time, in realtime
	{
		_cfg = new Config();
		_cfg.TimeIn = timeIn;
		_cfg.FactorIn = factorIn;
		_cfg.Duration = -1.0f;                        // no timer  
		_cfg.FactorOut = 1.0f;
		Start();
	}

	public void StopTypicalDynamicSloMo(int index)
	{
		if (index < 0 || index >= typicalConfigs.Count) return;
		StopDynamicSloMo(typicalConfigs[index].TimeOut, typicalConfigs[index].FactorOut);
	}

	/// <summary>
	/// Turns the running effect into a ramp-out from the current scale. TimeIn 0 skips the ramp-in
	/// phase, and Duration is set to the elapsed time plus timeOut so that the ramp begins now.
	/// Example: started 3 s ago with timeOut 0.5 gives Duration 3.5, so the ramp runs from 3 s to
	/// 3.5 s.
	/// </summary>
	public void StopDynamicSloMo(float timeOut, float factorOut)
	{
		if (_cfg == null) return;
		_cfg.TimeIn = 0.0f;
		_cfg.FactorIn = Time.timeScale;
		_cfg.FactorOut = factorOut;
		_cfg.TimeOut = timeOut;
		_cfg.Duration = Time.realtimeSinceStartup - _timeStarted + timeOut;
	}
	
	public void Update()
	{
		if (_cfg == null)
		{
            UnityApplication.Instance().OnUpdate -= Update;
			return;
		}

		// While paused at scale 0, the timer keeps running but the scale is left untouched, so the
		// pause is not overridden.
		if (Time.timeScale == 0) return;

		float localTime = Time.realtimeSinceStartup - _timeStarted;

		if (localTime <= _cfg.TimeIn)
		{
			// Example: starting scale 1, FactorIn 0.25 and TimeIn 2 give 0.625 at 1 s.
			_currentTimeScale = Mathf.Lerp(_startingTimeScale, _cfg.FactorIn, localTime / _cfg.TimeIn);
		}
		else if (localTime < _cfg.Duration - _cfg.TimeOut || (_cfg.Duration < 0.0f))
		{
			_currentTimeScale = _cfg.FactorIn;
		}
		else if (localTime >= _cfg.Duration - _cfg.TimeOut && _cfg.Duration > localTime)
		{
			float t = (localTime - (_cfg.Duration - _cfg.TimeOut)) / _cfg.TimeOut;
			_currentTimeScale = Mathf.Lerp(_cfg.FactorIn, _cfg.FactorOut, t);
		}
		else if (localTime >= _cfg.Duration)
		{
			// The final scale is applied and the config is cleared, so the next Update
			// unsubscribes.
			_currentTimeScale = _cfg.FactorOut;
			_cfg = null;
		}

		Time.timeScale = _currentTimeScale;
	}

	/// <summary>
	/// Restores normal speed at once. The subscription is removed on the next Update call.
	/// </summary>
	public void Reset()
	{
		_cfg = null;
		Time.timeScale = 1.0f;
		_currentTimeScale = 1.0f;
	}
}
