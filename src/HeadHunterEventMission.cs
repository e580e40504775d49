/*
 * Mission that always reports zero stars and, when one of its own battles is won, sets Easy as
 * completed and passes that battle's list position to the manager.
 */
using System;
using UnityEngine;

public class HeadHunterEventMission : Mission
{
	public HeadHunterEventMission(MissionRef reference, MissionManager mgr) : base(reference, mgr)
	{ }

	public override int stars	{ get { return 0; } }

	public override void HandleBattleResult(BattleRef battle, BattleResult result)
	{
		if(result != BattleResult.Win)
			return;

		int index = _battleRefs.IndexOf(battle);
		if(index == -1)
		{
			return;
		}

		// Easy is set whichever battle was won.
		_maxCompletedDifficulty = MissionDifficulty.Easy;
		_mgr.HandleDailyMissionCompleted(this, index);
	}
}
