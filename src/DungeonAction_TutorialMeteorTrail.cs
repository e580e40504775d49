/*
 * Drops a timed series of meteor effects around the tutorial's second hero while it moves. Start
 * sizes the series from the hero's travel time to its target position. An OnUpdate handler then
 * counts down a jittered delay and spawns one meteor each time it runs out. The action finishes
 * when the count reaches zero or the hero dies.
 */
using System;
using UnityEngine;

public class DungeonAction_TutorialMeteorTrail : GameAction
{
    private DungeonContext _ctx;
    private Actor _actor;
    private Dungeon_TutorialCustomCombat.CustomCombatState _tutorialState;
    private int _amount = 0;
    private float _delayRest = 0;
    static float PERIOD = 0.65f;

    /// <summary>
    /// Adds a meteor effect at a fixed point and, as a second child, a camera shake one second
    /// later.
    /// </summary>
    class ActionSpawnMeteor : ActionAccord
    {
        private Vector3 _position;
        private GameObject _prefab;

        public ActionSpawnMeteor(GameObject prefab, Vector3 position)
        {
            _position = position;
            _prefab = prefab;
        }

        public override void Start()
        {
            Add(new ActorFX(_prefab, _position));
            Add(new ActionSequence(
                new ActionDelaySec(1.0f), 
                new ActionCall(delegate {
                    CamShaker.ShakeIfExist(0.7f, 0.5f);
                })
            ));
            base.Start();
        }
    }

    public DungeonAction_TutorialMeteorTrail(DungeonContext ctx, Dungeon_TutorialCustomCombat.CustomCombatState tutorialState)
    {
        _ctx = ctx;
        _tutorialState = tutorialState;
    }

    void SpawnMeteor()
    {
        if(_amount > 0)
        {
            // Each meteor lands within 1.3 units of the hero's current 2D position, and the view
            // turns that into a 3D point.
            var pos = _actor.GetState().obstacle.position + 1.3f * UnityEngine.Random.insideUnitCircle;
            _ctx.processes.Get<ActorsResolver>().abilityResolver.StartAction(new ActionSpawnMeteor(DungeonUtils.LoadFXPrefab(_ctx.app.conf.tutorial.meteorFxId), _actor.GetView().GetPositionByPosition2D(pos)));
            // The next delay is PERIOD plus or minus up to a sixth of it, so it lies between about
            // 0.54 and 0.76 seconds.
            _delayRest = PERIOD + UnityEngine.Random.Range(-PERIOD / 6.0f, PERIOD / 6.0f);
            _amount--;
        }
    }

    void Handle_Update()
    {
        if(!_actor.isAlive || _amount < 1)
        {
            Finish();
            return;
        }
        _delayRest -= Time.deltaTime;
        if(_delayRest <= 0)
        {
            SpawnMeteor();
        }
    }

    public override void Start()
    {
        _actor = _tutorialState.secondHero.actor;
        if(!_actor.isAlive)
        {
            Finish();
            return;
        }
        Actor.State state = _actor.GetState();
        float dist = (state.obstacle.position - state.targetPosition).magnitude;
        float speed = state.conf.speed;
        // One meteor per PERIOD of travel, rounded down. For example, 6 units at speed 2 is 3
        // seconds, and 3 / 0.65 is about 4.6, so 4 meteors; the first comes after half a period.
        _amount = Mathf.FloorToInt(dist / speed / PERIOD);
        _delayRest = PERIOD / 2;
        if(_amount > 0)
        {
            base.Start();
            _ctx.processes.Get<ActorsResolver>().events.OnUpdate += Handle_Update;
        }
        else
        {
            Finish();
        }
    }

    protected override void Release()
    {
        // The update handler is attached only when base.Start ran, so it is detached only in that
        // state.
        if (actionState == ActionState.Started)
        {
            _ctx.processes.Get<ActorsResolver>().events.OnUpdate -= Handle_Update;
        }
        base.Release();
    }
}
