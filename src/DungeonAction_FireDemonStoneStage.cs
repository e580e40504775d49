/*
 * Runs one stone stage of the fire demon fight. It adds the stomp ability, applies a stage buff
 * and a grey highlight to the boss, and waits stoneStageDuration seconds and then for casting to
 * end. On release it removes the buff's modification satellites, resets the highlight to black and
 * removes stomp.
 */
using UnityEngine;

public class DungeonAction_FireDemonStoneStage : ActionSequence
{
	private DungeonContext _ctx;
	private Dungeon_FirelordCustomCombat.CustomCombatState _state;
	private int _number;
	private ActorAbilityProfile _stoneStageBuff;
	private Actor _boss;

	public DungeonAction_FireDemonStoneStage(DungeonContext ctx, Dungeon_FirelordCustomCombat.CustomCombatState state, int number)
	{
		_state = state;
		_ctx = ctx;
		_number = number;
	}

	public override void Start()
	{
		_boss = _state.boss.GetActor();
		if (!_boss.isAlive)
		{
			Terminate();
			return;
		}

		var ar = _ctx.processes.Get<ActorsResolver>();

		_state.stomp.ApplyCoolDown(ar, _boss);
		ar.abilityResolver.AddAbility(_state.stomp, _boss, false);

		// Every stoneStageEnragePeriod-th stage gets stoneStageBuff3 and the others get
		// stoneStageBuff. With period 3, numbers 2, 5 and 8 give 3, 6 and 9, so those stages use
		// stoneStageBuff3. The period must be nonzero.
		_stoneStageBuff = ( _number + 1 ) % _state.stoneStageEnragePeriod == 0 ?  _state.stoneStageBuff3 : _state.stoneStageBuff;
		ar.abilityResolver.ApplyAbility(_stoneStageBuff, _boss);

		_boss.GetView().SetConstantHighlight(new Color(0.3f, 0.3f, 0.3f, 1f), (int)Highlight.BOSS_WAVE);

		Add( new ActionDelaySec(_state.stoneStageDuration));
		Add(new DungeonAction_ActorWaitTimeForCast(_ctx, _boss));

		base.Start();
	}

	protected override void Release()
	{
		if (actionState == ActionState.Started)
		{
			var ar = _ctx.processes.Get<ActorsResolver>();
			if (_boss != null && _boss.isAlive && ar.actionState == ActionState.Started)
			{
				// The buff chosen in Start is kept in a field so that Release removes the
				// satellites of that same profile.
				if (_stoneStageBuff != null)
				{
					ar.abilityResolver.RemoveAllTimeSatelites<ModificationSatelite>(_boss, _stoneStageBuff);
				}

				_boss.GetView().SetConstantHighlight(Color.black, (int)Highlight.BOSS_WAVE);

				ar.abilityResolver.RemoveAbility(_state.stomp, _boss, false, false);
			}
		}

		base.Release();
	}

}
