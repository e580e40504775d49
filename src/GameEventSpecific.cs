using System;
using System.Xml.Serialization;

using UnityEngine;

/// <summary>
/// The logic of one type of live event, with the progress that is saved between runs.
/// </summary>
public abstract class GameEventSpecific
{
	/// <summary>
	/// Saved progress of the event.
	/// </summary>
	[Serializable]
	[XmlType("GameEventSpecific.SaveData")]
	public class SaveData
	{
		public bool isStarted;
		public int tierStartedWith;
		public int subTierDifficulty;
		public bool subTierDifficultySelected;
		public int lastPlayedEventDay;
	}

	protected GameEventManager _mgr;
	protected string _specificId;
	private int _subTierDifficulty;

	public bool isStarted;
	/// <summary>
	/// Item tier (1 to 6) the event is played at.
	/// </summary>
	public int tierStartedWith = 1;
	public bool subTierDifficultySelected;
	/// <summary>
	/// Event day of the last save.
	/// </summary>
	public int lastPlayedEventDay;

	public GameEventSpecific(GameEventManager mgr, string specificId)
	{
		_mgr = mgr;
		_specificId = specificId;
	}

	/// <summary>
	/// Difficulty within the tier (e.g. bronze, silver).
	/// </summary>
	public virtual int subTierDifficulty
	{
		get { return _subTierDifficulty; }
		set { _subTierDifficulty = value; }
	}

	/// <summary>
	/// 0-based index of the played tier.
	/// </summary>
	protected int playingTierIndex
	{
		get { return tierStartedWith - 1; }
	}

	public virtual void Init()
	{
	}

	/// <summary>
	/// The player enters the event: it starts at the current item tier.
	/// </summary>
	public virtual void StartEventLogic()
	{
		isStarted = true;
		tierStartedWith = Mathf.Clamp(_mgr.app.uiCtx.itemUnlockedLevel, 1, 6);
		lastPlayedEventDay = _mgr.currentEventDay;
	}

	public virtual void EndEventLogic()
	{
		isStarted = false;
	}

	public abstract void HandleDayChange();

	/// <summary>
	/// Clears what a saved event left behind when it ended while the app was not running.
	/// </summary>
	public abstract void ForceShutdown();

	public SaveData Serialize()
	{
		lastPlayedEventDay = _mgr.currentEventDay;
		return new SaveData
		{
			isStarted = isStarted,
			tierStartedWith = tierStartedWith,
			subTierDifficulty = subTierDifficulty,
			subTierDifficultySelected = subTierDifficultySelected,
			lastPlayedEventDay = lastPlayedEventDay
		};
	}

	/// <summary>
	/// Restores saved progress; nothing is restored from null.
	/// </summary>
	public void Deserialize(SaveData data)
	{
		if (data == null)
			return;
		isStarted = data.isStarted;
		tierStartedWith = data.tierStartedWith;
		subTierDifficultySelected = data.subTierDifficultySelected;
		lastPlayedEventDay = data.lastPlayedEventDay;
		subTierDifficulty = data.subTierDifficulty;
		OnDeserialized();
	}

	protected virtual void OnDeserialized()
	{
	}
}
