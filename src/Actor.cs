using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A hero or a monster in a dungeon combat. The actor itself only holds its parts: the state (team,
/// hp, configuration, profiles), the view (the model in the scene) and the autopilot (what it does
/// on its own). The spawner adds the state, the resolver adds the view and, once the view has
/// started, the autopilot.
/// </summary>
public class Actor : Entity, IActorHandler
{
	/// <summary>
	/// Everything the combat knows about an actor: team, hp, configuration, attack profiles, target
	/// and the flags the actions and the resolvers set on it.
	/// </summary>
	public class State
	{
		public static readonly string IDLE_ANIMATION_NAME = "idle1";
		public static readonly string IDLE_RANDOM_ANIMATION_NAME = "idle_random1";
		public static readonly string WALK_ANIMATION_NAME = "walk1";
		public static readonly string RUN_ANIMATION_NAME = "run1";
		public static readonly string DEATH_ANIMATION_NAME = "death1";

		/// <summary>
		/// How a monster picks its targets, from the monster's data. The reference keeps the
		/// probabilities; each spawned monster gets its own raffled copy.
		/// </summary>
		public class AggroListConf
		{
			public float lookInOnTargetProbability;
			public Dictionary<string, float> preferTargetsConf;
			public bool lookInOnTarget;
			public List<string> preferTargets;
			public bool randomTarget;
		}

		/// <summary>
		/// Chances, in percent, that the resolver adds to the block, dodge, miss and crit rolls;
		/// each grows after a failed roll and drops to 0 after a successful one.
		/// </summary>
		public class Recovery
		{
			public float block;
			public float dodge;
			public float miss;
			public float crit;
		}

		public ActorConfMgr confMgr;
		public ActorImmunity immunity;
		public ClassRef reference;
		public ObstaclePS obstacle;
		public Recovery recovery = new Recovery();

		public Team team;
		public Team originTeam;
		public ActorTargets targets;
		public bool healer;
		public int slot;

		private float _hp;

		/// <summary>
		/// Hit points; a heal never takes them above the maximum.
		/// </summary>
		public float hp
		{
			get { return _hp; }
			set { _hp = null != confMgr ? Mathf.Min(value, conf.maxHP) : value; }
		}
		public float shieldHp;
		public bool isAlive = true;
		public bool godMode;

		public float autoAttackCooldownSec;
		public float autoAttackDistance;

		public ActorApproachProfile approachProfile;
		public ActorApproachProfile approachProfile2;
		public ActorHitProfile hitProfile;
		public ActorHitProfile hitProfile2;
		public ActorStunProfile stunProfile;
		public AggroListConf aggroListConf;
		public ChangePositionConf changePositionConf;
		public Spawn bossSpawn;

		public Actor target;
		public Vector2 targetPosition;
		public bool targetPositionActual;
		public bool isTargetPositionUnreachable;
		public bool isTargetUnreachable;

		public bool isControllable;
		public bool underControl;
		public bool underResolverControl;
		public bool movingToVisibleArea;
		public bool movingToTransitionPoint;
		public bool invisibleForAggroList;
		public bool isMoving;

		public float changingPositionTime;
		private float _timeBeforeChangingPosition;

		public string idleAnimationName = string.Empty;
		public string moveAnimationName = string.Empty;
		public bool playRandomAnimation = true;

		public State(ActorsResolver resolver, Actor actor)
		{
			confMgr = new ActorConfMgr(resolver, actor);
		}

		/// <summary>
		/// The configuration with all modifications applied.
		/// </summary>
		public ActorConf conf
		{
			get { return confMgr.conf; }
		}

		/// <summary>
		/// Hp as a part of max hp, 1 when unhurt.
		/// </summary>
		public float partHp
		{
			get { return hp / conf.maxHP; }
		}

		/// <summary>
		/// Damage per second the actor deals, used to rank it in the aggro list.
		/// </summary>
		public float DPS
		{
			get
			{
				// The damage of one hit of the class's damage type, at the actor's fire rate.
				float damage = DamageType.MAGIC == reference.damageType ? conf.damageMagic : conf.damage;
				return damage * conf.firerate;
			}
		}

		/// <summary>
		/// True when the autopilot may pick targets and attack on its own: the actor lives and is
		/// neither held by a resolver nor on its way to the visible area or a transition point.
		/// </summary>
		public bool autopilotAvailable
		{
			get { return isAlive && !underResolverControl && !movingToVisibleArea && !movingToTransitionPoint; }
		}

		/// <summary>
		/// True while the actor plays for the other team.
		/// </summary>
		public bool isTurnedToEvil
		{
			get { return team != originTeam; }
		}

		public bool lockInOnTarget
		{
			get { return null != aggroListConf && aggroListConf.lookInOnTarget; }
		}

		public bool randomTarget
		{
			get { return null != aggroListConf && aggroListConf.randomTarget; }
		}

		/// <summary>
		/// True when the monster's aggro list names the target's class among the preferred ones.
		/// </summary>
		public bool isPreferingTarget(State targetState)
		{
			return null != aggroListConf && null != aggroListConf.preferTargets && null != targetState.reference &&
				aggroListConf.preferTargets.Contains(targetState.reference.id);
		}

		public bool isTargetLost
		{
			get { return IsTargetLost(target); }
		}

		/// <summary>
		/// A target is lost when there is none or it is dead.
		/// </summary>
		public bool IsTargetLost(Actor target)
		{
			return null == target || !target.isAlive;
		}

		public void RemoveTarget(Actor actor)
		{
			if (target == actor)
			{
				target = null;
			}
		}

		/// <summary>
		/// True while a position change still has time left.
		/// </summary>
		public bool underChangingPosition
		{
			get { return changingPositionTime > 0; }
		}

		/// <summary>
		/// True when the actor may change its position and the period since the last change has
		/// passed.
		/// </summary>
		public bool readyChangePosition
		{
			get { return null != changePositionConf && _timeBeforeChangingPosition <= 0; }
		}

		public void resetTimeBeforeChangingPosition()
		{
			_timeBeforeChangingPosition = null != changePositionConf ? changePositionConf.period : 0;
		}

		public void Update()
		{
			confMgr.Update();
			_timeBeforeChangingPosition -= Time.deltaTime;
		}
	}

	/// <summary>
	/// The actor's model in the scene: position and facing, animations, dummies, effects, the
	/// health bar and the selection marks.
	/// </summary>
	public class View
	{
		private DungeonContext _ctx;
		private Actor _actor;

		public GameObject go { get; private set; }
		public DummyMgr dummies { get; private set; }
		public bool iconsEnabled = true;

		private HealthBarController _healthBar;
		private HealthBar.ForcingMode _healthBarForcing = HealthBar.ForcingMode.DONT_FORCE;

		/// <summary>
		/// How deep a hidden model goes under the ground, and how deep a dead monster sinks before
		/// it is removed: deeper than a model is tall.
		/// </summary>
		public static readonly float UNDER_GROUND_DEPTH = 2f;
		private static readonly float BLEED_TIME = 0.2f;
		private static readonly float TARGET_MARK_TIME = 0.5f;
		private static readonly float RESURRECT_BLINKS_PER_SEC = 8f;

		private bool _underGround;
		private ActorAlignment _selfSelection = ActorAlignment.NONE;
		private ActorAlignment _targetMark = ActorAlignment.NONE;
		private float _targetMarkTimeRest;
		private SortedDictionary<int, Color> _highlights = new SortedDictionary<int, Color>();
		private float _bleedTimeRest;
		private float _resurrectTime;
		private float _resurrectTimeRest;

		public View(DungeonContext ctx, Actor actor, GameObject go)
		{
			_ctx = ctx;
			_actor = actor;
			this.go = go;
			dummies = new DummyMgr(go.transform);
			UnityUtils.GetComponent<ActorIdentifier>(go).actor = actor;
		}

		public Transform transform
		{
			get { return go.transform; }
		}

		/// <summary>
		/// World position of the model; setting it also moves the actor's obstacle there.
		/// </summary>
		public Vector3 position
		{
			get { return go.transform.position; }
			set
			{
				go.transform.position = value;
				_actor.GetState().obstacle.position = new Vector2(value.x, value.z);
			}
		}

		/// <summary>
		/// Facing on the ground plane.
		/// </summary>
		public Vector2 forward2D
		{
			get
			{
				Vector3 forward = go.transform.forward;
				return new Vector2(forward.x, forward.z).normalized;
			}
		}

		/// <summary>
		/// Where floating texts over the actor start.
		/// </summary>
		public Vector3 textPosition
		{
			get { return dummies.headDummy.position; }
		}

		/// <summary>
		/// Steps the model to a point on the ground plane, facing the way it goes.
		/// </summary>
		public void MoveTo(Vector2 pos)
		{
			MoveTo(pos, true);
		}

		/// <summary>
		/// Steps the model to a point on the ground plane; with lookAt false it keeps its facing
		/// (pushed back rather than walking).
		/// </summary>
		public void MoveTo(Vector2 pos, bool lookAt)
		{
			if (lookAt && pos != _actor.GetState().obstacle.position)
			{
				LookAt2DPosition(pos);
			}
			position = new Vector3(pos.x, go.transform.position.y, pos.y);
		}

		public void LookAt2DPosition(Vector2 pos)
		{
			LookAt3DPosition(new Vector3(pos.x, 0, pos.y));
		}

		/// <summary>
		/// Turns the model towards the point, upright, whatever the point's height.
		/// </summary>
		public void LookAt3DPosition(Vector3 pos)
		{
			Vector3 own = go.transform.position;
			go.transform.LookAt(new Vector3(pos.x, own.y, pos.z));
		}

		/// <summary>
		/// Turns the model about the vertical axis by the angle in degrees.
		/// </summary>
		public void RotateAround(float angle)
		{
			go.transform.Rotate(0, angle, 0);
		}

		/// <summary>
		/// The point of the ground plane at the model's height.
		/// </summary>
		public Vector3 GetPositionByPosition2D(Vector2 pos)
		{
			return new Vector3(pos.x, go.transform.position.y, pos.y);
		}

		/// <summary>
		/// The point on the ground (the plane y = 0 the combat casts its taps on).
		/// </summary>
		public Vector3 GetPositionOnGroundByPosition2D(Vector2 pos)
		{
			return new Vector3(pos.x, 0f, pos.y);
		}

		public void PlayAnimation(string name)
		{
			go.animation.Play(name);
		}

		/// <summary>
		/// Plays the clip; one already playing starts over only when restart is set.
		/// </summary>
		public void PlayAnimation(string name, bool restart)
		{
			if (restart || !go.animation.IsPlaying(name))
			{
				go.animation.Stop(name);
				go.animation.Play(name);
			}
		}

		public void StopAnimation()
		{
			go.animation.Stop();
		}

		public bool IsAnimationPlaying(string name)
		{
			return go.animation.IsPlaying(name);
		}

		public bool IsThereAnimation(string name)
		{
			return null != go.animation[name];
		}

		public float GetAnimationTime(string name)
		{
			return go.animation[name].length;
		}

		/// <summary>
		/// The move clips play faster or slower as the speed differs from the class's own speed.
		/// </summary>
		public void SetMovingSpeed(float speed)
		{
			State state = _actor.GetState();
			float factor = state.reference.speed > 0 ? speed / state.reference.speed : 1f;
			foreach (string name in new[] { State.WALK_ANIMATION_NAME, State.RUN_ANIMATION_NAME, state.moveAnimationName })
			{
				AnimationState clip = string.IsNullOrEmpty(name) ? null : go.animation[name];
				if (null != clip)
				{
					clip.speed = factor;
				}
			}
		}

		/// <summary>
		/// Puts an extra model (a weapon, a shield, a quiver) on its dummy, in place of the one the
		/// dummy held, with the model's own effect on it; a missing prefab puts nothing.
		/// </summary>
		public void SetModel(GameObject prefab, DummyMgr.Type dummyType, VFXRef vfxRef)
		{
			if (null == prefab)
			{
				return;
			}

			string name = "Item" + dummyType;
			GameObject dummy = dummies.Get(dummyType).gameObject;
			GameObject old = UnityUtils.FindChild(dummy, name, false);
			if (null != old)
			{
				Object.Destroy(old);
			}

			GameObject model = UnityUtils.InstantiatePrefabAsChildCached(dummy, prefab, name);
			GameObject vfx = DungeonUtils.LoadFXPrefab(vfxRef);
			if (null != vfx)
			{
				UnityUtils.InstantiatePrefabAsChildCached(model, vfx, vfx.name);
			}
		}

		/// <summary>
		/// Puts an effect on the dummy for as long as the model lives; a missing prefab puts nothing.
		/// </summary>
		public void AddVFX(GameObject prefab, DummyMgr.Type dummyType)
		{
			if (null != prefab)
			{
				UnityUtils.InstantiatePrefabAsChildCached(dummies.Get(dummyType).gameObject, prefab, prefab.name);
			}
		}

		/// <summary>
		/// Gives every mesh of the model (extra models included) the materials the model's mesh setup
		/// adds to each mesh (the blinking and silhouette ones), once; a model without a mesh setup
		/// keeps its meshes as they are.
		/// </summary>
		public void UpdateMeshSetup()
		{
			CharacterMeshSetup setup = go.GetComponentInChildren<CharacterMeshSetup>();
			if (null == setup || 0 == setup.materialsToAddToEachMesh.Length)
			{
				return;
			}

			foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>())
			{
				List<Material> materials = new List<Material>(renderer.sharedMaterials);
				foreach (Material material in setup.materialsToAddToEachMesh)
				{
					if (!materials.Contains(material))
					{
						materials.Add(material);
					}
				}
				renderer.sharedMaterials = materials.ToArray();
			}
		}

		/// <summary>
		/// The bar of the kind the actor's class names.
		/// </summary>
		public void CreateHealthBar(DungeonContext ctx)
		{
			CreateHealthBar(ctx, _actor.GetState().reference.healthBar);
		}

		/// <summary>
		/// Puts a bar of the kind over the model (in place of the one it had), placed and sized by
		/// the model's mesh setup; it keeps the forcing mode set on the view.
		/// </summary>
		public void CreateHealthBar(DungeonContext ctx, HealthBar.Type type)
		{
			RemoveHealthBar();

			GameObject bar = GameObjectCache.Instantiate(AssetBundlesUtils.LoadPrefab(App.dungeonPath + HealthBar.PrefabNameByType(type)));
			_healthBar = bar.GetComponent<HealthBarController>();
			if (_healthBar == null)
			{
				return;
			}

			CharacterMeshSetup setup = go.GetComponentInChildren<CharacterMeshSetup>();
			_healthBar.target = go.transform;
			if (setup != null)
			{
				_healthBar.offset = setup.healthBarOffset;
				_healthBar.SetScale(setup.healthBarScale);
			}
			_healthBar.SetCameras(ctx.mainCamera, ctx.app.uiCamera);
			_healthBar.SetValue(_actor.GetState().partHp);
			_healthBar.ForceShow(_healthBarForcing);
		}

		public void ForceHealthBar(HealthBar.ForcingMode mode)
		{
			_healthBarForcing = mode;
			if (_healthBar != null)
			{
				_healthBar.ForceShow(mode);
			}
		}

		private void RemoveHealthBar()
		{
			if (_healthBar != null)
			{
				GameObjectCache.Destroy(_healthBar.gameObject);
				_healthBar = null;
			}
		}

		/// <summary>
		/// Switches the model's collider, which taps on the actor hit, on or off.
		/// </summary>
		public void ForceCollider(bool enabled)
		{
			var collider = go.GetComponent<Collider>();
			if (null != collider)
			{
				collider.enabled = enabled;
			}
		}

		/// <summary>
		/// Shows or hides the model (its renderers and all under it); a shown model gets the
		/// selection mark back when it is the selected one.
		/// </summary>
		public void SetVisibility(bool visible, bool selected)
		{
			foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>())
			{
				renderer.enabled = visible;
			}
			SetSelfSelection(visible && selected ? ActorAlignment.FRIEND : ActorAlignment.NONE);
		}

		/// <summary>
		/// Puts the model under the ground, out of sight, or brings it back up to where it was.
		/// </summary>
		public void HideUnderGround(bool hide)
		{
			if (hide == _underGround)
			{
				return;
			}
			_underGround = hide;
			position += new Vector3(0, hide ? -UNDER_GROUND_DEPTH : UNDER_GROUND_DEPTH, 0);
		}

		/// <summary>
		/// Makes the model blink for the time, as it comes back to life.
		/// </summary>
		public void Resurrect(float time)
		{
			_resurrectTime = time;
			_resurrectTimeRest = time;
			UpdateTint();
		}

		/// <summary>
		/// Tints the model for as long as it is set; of the highlights set, the one of the highest
		/// priority shows. Black takes the highlight of that priority off.
		/// </summary>
		public void SetConstantHighlight(Color color, int priority)
		{
			if (Color.black == color)
			{
				_highlights.Remove(priority);
			}
			else
			{
				_highlights[priority] = color;
			}
			UpdateTint();
		}

		/// <summary>
		/// The mark the actor shows of itself: a friend's when it is the selected one, none else.
		/// </summary>
		public void SetSelfSelection(ActorAlignment alignment)
		{
			_selfSelection = alignment;
			UpdateSelection();
		}

		/// <summary>
		/// Marks the actor as the target that instigator was sent to.
		/// </summary>
		public void OnTarget(Actor instigator)
		{
			_targetMark = _ctx.processes.Get<ActorsResolver>().GetAlignment(instigator, _actor);
			_targetMarkTimeRest = TARGET_MARK_TIME;
			UpdateSelection();
		}

		/// <summary>
		/// Flashes the model red for a moment, as a hit hurts it.
		/// </summary>
		public void Bleed()
		{
			_bleedTimeRest = BLEED_TIME;
			UpdateTint();
		}

		/// <summary>
		/// Keeps the health bar showing the actor's hp and runs out the flash, the blinking and the
		/// target mark.
		/// </summary>
		public void Update()
		{
			if (_healthBar != null)
			{
				_healthBar.SetValue(_actor.GetState().partHp);
			}

			if (_bleedTimeRest > 0 || _resurrectTimeRest > 0)
			{
				_bleedTimeRest -= Time.deltaTime;
				_resurrectTimeRest -= Time.deltaTime;
				UpdateTint();
			}

			if (_targetMarkTimeRest > 0)
			{
				_targetMarkTimeRest -= Time.deltaTime;
				if (_targetMarkTimeRest <= 0)
				{
					_targetMark = ActorAlignment.NONE;
					UpdateSelection();
				}
			}
		}

		/// <summary>
		/// The tint of the model's materials: the blinking while resurrecting, else the red flash
		/// of a hit, else the constant highlight; black is no tint.
		/// </summary>
		private void UpdateTint()
		{
			Color tint = Color.black;
			if (_resurrectTimeRest > 0)
			{
				int blink = Mathf.FloorToInt((_resurrectTime - _resurrectTimeRest) * RESURRECT_BLINKS_PER_SEC);
				tint = 0 == blink % 2 ? Color.white : Color.black;
			}
			else if (_bleedTimeRest > 0)
			{
				tint = Color.red;
			}
			else if (0 < _highlights.Count)
			{
				tint = _highlights[_highlights.Keys.Last()];
			}
			SetMaterialsColor("_TintColor", tint);
		}

		/// <summary>
		/// The outline of the model: the target mark while it lasts, else the actor's own mark.
		/// </summary>
		private void UpdateSelection()
		{
			ActorAlignment alignment = ActorAlignment.NONE != _targetMark ? _targetMark : _selfSelection;
			Color outline = ActorAlignment.FRIEND == alignment ? new Color(0f, 1f, 0f, 1f) :
				ActorAlignment.ENEMY == alignment ? Color.red : Color.black;
			SetMaterialsColor("_OutlineColor", outline);
		}

		private void SetMaterialsColor(string name, Color color)
		{
			foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>())
			{
				Material material = renderer.material;
				if (null != material)
				{
					material.SetColor(name, color);
				}
			}
		}

		public void Destroy()
		{
			RemoveHealthBar();
			Object.Destroy(go);
		}
	}

	/// <summary>
	/// What the actor does on its own: moving, attacking its target, casting, being stunned and
	/// dying, each run as actor actions. One action runs at a time; when it ends the autopilot picks
	/// the next: an actor with a target hits it when it is in reach and else walks to it (held or
	/// not: holding only keeps the autopilot from choosing targets), held actors idle, monsters on
	/// their way walk to the visible area, one sent to a point walks there, and any other idles
	/// (idle raises the auto attacks that give it targets).
	/// </summary>
	public class Autopilot
	{
		private Actor _actor;
		private ActorsResolver _resolver;
		private GameAction _action;
		private bool _chasing;

		public Autopilot(Actor actor, ActorsResolver resolver)
		{
			_actor = actor;
			_resolver = resolver;
		}

		/// <summary>
		/// True when the actor lives and what it does now lets it cast (a swing, a stun or a cast
		/// does not).
		/// </summary>
		public bool canCastAbility
		{
			get
			{
				IActorCastBlock block = _action as IActorCastBlock;
				return _actor.isAlive && !(IsRunning() && null != block && block.blockAbilityCast);
			}
		}

		/// <summary>
		/// Makes the target the actor's own and goes for it at once, even while held (a null target
		/// changes nothing; an actor already on that target goes on).
		/// </summary>
		public void Attack(Actor target)
		{
			if (null == target || !_actor.isAlive)
			{
				return;
			}

			State state = _actor.GetState();
			bool busyWithTarget = target == state.target && IsRunning() && !(_action is ActorActionIdle);
			state.target = target;
			state.isTargetUnreachable = false;
			state.targetPositionActual = false;
			if (!busyWithTarget && !IsUninterrupted())
			{
				// The attack starts (OnAttackStarted) with a short wait, or, for an actor that can't
				// walk, a wait until the target comes in reach; the hit or the chase follows.
				Stop();
				Run(0 < state.conf.speed ? (GameAction)new ActorActionWaitTargetAndTime(_resolver, _actor) : new ActorActionWaitTarget(_resolver, _actor));
			}
		}

		public void Move(Vector3 point)
		{
			Move2D(new Vector2(point.x, point.z));
		}

		/// <summary>
		/// Walks to the point, leaving the target.
		/// </summary>
		public void Move2D(Vector2 point)
		{
			if (!_actor.isAlive)
			{
				return;
			}

			State state = _actor.GetState();
			state.target = null;
			state.targetPosition = point;
			state.targetPositionActual = true;
			state.isTargetPositionUnreachable = false;
			Stop();
			StartMove(false);
		}

		/// <summary>
		/// Walks along the path whatever the actor is doing.
		/// </summary>
		public void ForceMove(List<Vector2> path)
		{
			if (!_actor.isAlive)
			{
				return;
			}

			Stop();
			Run(new PathMove(_resolver, _actor, path));
		}

		/// <summary>
		/// Casts the ability when the actor can: plays the cast clip and applies the ability at each
		/// apply event of it (at once, as many times, when the model has no such clip). The first
		/// application raises OnApplyAbility. Returns false when the actor can't cast now.
		/// </summary>
		public bool StartAbility(ActorAbilityProfile ability)
		{
			if (!canCastAbility)
			{
				return false;
			}

			System.Action<int> apply = number =>
			{
				if (0 == number)
				{
					LangUtils.InvokeEvent(_resolver.events.OnApplyAbility, _actor, ability);
				}
				_resolver.abilityResolver.ApplyAbility(ability, _actor, number);
			};

			var cast = new Uninterrupted(_resolver);
			string name = ability.animProfile.animationName;
			if (_actor.GetView().IsThereAnimation(name))
			{
				cast.Add(new ActorActionPlayAnimationWithCallBack(_resolver, _actor, name, ability.animProfile.time, apply, ability.amountCallback));
			}
			else
			{
				cast.Add(new ActionCall(() =>
				{
					for (int i = 0; i < ability.amountCallback; i++)
					{
						apply(i);
					}
				}));
			}

			Stop();
			Run(cast);
			return true;
		}

		/// <summary>
		/// Stuns the actor, whatever it does; when the stun ends the autopilot goes on.
		/// </summary>
		public void Stun(ActorStunProfile profile)
		{
			if (!_actor.isAlive)
			{
				return;
			}

			var stun = new Uninterrupted(_resolver);
			stun.Add(new ActorActionStun(_resolver, profile, _actor));
			Stop();
			Run(stun);
		}

		/// <summary>
		/// Stops what the actor does and plays its death. A hero's body stays where it fell; a
		/// monster's then sinks under the ground and OnActorDied removes it.
		/// </summary>
		public void Die()
		{
			Stop();
			_actor.GetView().StopAnimation();

			var death = new ActorActionSequence(_resolver);
			death.Add(new ActorActionPlayAnimationEntirely(_resolver, _actor, State.DEATH_ANIMATION_NAME, false));
			if (Team.HEROES != _actor.GetState().originTeam)
			{
				death.Add(new SinkUnderGround(_resolver, _actor));
				death.Add(new ActionCall(() => LangUtils.InvokeEvent(_resolver.events.OnActorDied, _actor)));
			}
			Run(death);
		}

		public void Update()
		{
			if (!_actor.isAlive)
			{
				return;
			}

			State state = _actor.GetState();
			if (IsRunning())
			{
				if (_chasing)
				{
					if (state.isTargetLost || _resolver.IsTargetReachable(_actor, state.target, state.approachProfile))
					{
						// The chase ends once the target is in reach (or gone); the hit follows.
						Stop();
					}
					else
					{
						state.targetPosition = state.target.GetState().obstacle.position;
					}
				}

				if (IsRunning())
				{
					return;
				}
			}

			if (!state.isTargetLost && !state.isTargetUnreachable)
			{
				if (_resolver.IsTargetReachable(_actor, state.target, state.approachProfile))
				{
					Run(new ActorActionHit(_resolver, _actor, null));
				}
				else
				{
					state.targetPosition = state.target.GetState().obstacle.position;
					StartMove(true);
				}
			}
			else if (state.underResolverControl)
			{
				Run(new ActorActionIdle(_resolver, _actor));
			}
			else if (state.movingToVisibleArea && state.team == Team.MONSTERS)
			{
				// Once in view the monster joins the fight.
				var walkIn = new ActorActionMoveToVisibleArea(_resolver, _actor);
				walkIn.OnFinish += (a) => _resolver.PrepareToCombat(_actor);
				StartMove(walkIn, false);
			}
			else if (state.targetPositionActual && !state.isTargetPositionUnreachable)
			{
				StartMove(false);
			}
			else
			{
				Run(new ActorActionIdle(_resolver, _actor));
			}
		}

		/// <summary>
		/// Stops what the actor does; nothing new starts.
		/// </summary>
		public void Destroy()
		{
			Stop();
		}

		private bool IsRunning()
		{
			return null != _action && _action.actionState == ActionState.Started;
		}

		private bool IsUninterrupted()
		{
			ActorAction action = _action as ActorAction;
			return IsRunning() && null != action && action.isUninterrupted;
		}

		private void StartMove(bool chasing)
		{
			StartMove(new ActorActionMove(_resolver, _actor), chasing);
		}

		/// <summary>
		/// A walk runs while the actor is moving (the move actions stop when that is cleared).
		/// </summary>
		private void StartMove(ActorAction move, bool chasing)
		{
			State state = _actor.GetState();
			state.isMoving = true;
			move.OnFinish += (a) => state.isMoving = false;
			move.OnTerminate += (a) => state.isMoving = false;
			Run(move);
			_chasing = chasing;
		}

		private void Run(GameAction action)
		{
			_chasing = false;
			_action = action;
			action.Start();
		}

		private void Stop()
		{
			GameAction action = _action;
			_action = null;
			_chasing = false;
			if (null != action)
			{
				action.Terminate();
			}
		}
	}

	/// <summary>
	/// A cast or a stun: nothing but another stun or death breaks it, and no ability is cast
	/// meanwhile.
	/// </summary>
	private class Uninterrupted : ActorActionSequence, IActorCastBlock
	{
		public Uninterrupted(ActorsResolver resolver) : base(resolver)
		{
		}

		public override bool isUninterrupted
		{
			get { return true; }
		}

		public bool blockAbilityCast
		{
			get { return true; }
		}
	}

	/// <summary>
	/// Walks through the points of a path one after another, straight, at the actor's speed, and
	/// raises OnMoveFinished at the last one.
	/// </summary>
	private class PathMove : ActorAction
	{
		private Actor _actor;
		private List<Vector2> _path;
		private int _point;

		public PathMove(ActorsResolver resolver, Actor actor, List<Vector2> path) : base(resolver)
		{
			_actor = actor;
			_path = new List<Vector2>(path);
		}

		public override bool isUninterrupted
		{
			get { return true; }
		}

		public override void Start()
		{
			base.Start();

			_actor.GetState().isMoving = true;
			_actor.GetView().PlayAnimation(_resolver.MoveAnimationName(_actor, false));
			_resolver.events.OnUpdate += Handle_Update;
		}

		private void Handle_Update()
		{
			if (!_actor.isAlive)
			{
				Terminate();
				return;
			}

			float step = _actor.GetState().conf.speed * Time.deltaTime;
			Vector2 position = _actor.GetState().obstacle.position;
			while (_point < _path.Count && (_path[_point] - position).magnitude <= step)
			{
				step -= (_path[_point] - position).magnitude;
				position = _path[_point];
				_point++;
			}
			if (_point < _path.Count)
			{
				position += (_path[_point] - position).normalized * step;
			}
			_actor.GetView().MoveTo(position);

			if (_point == _path.Count)
			{
				Finish();
				LangUtils.InvokeEvent(_resolver.events.OnMoveFinished, _actor);
			}
		}

		protected override void Release()
		{
			_resolver.events.OnUpdate -= Handle_Update;
			_actor.GetState().isMoving = false;
			base.Release();
		}
	}

	/// <summary>
	/// Sinks a dead actor's model under the ground at the combat's death speed.
	/// </summary>
	private class SinkUnderGround : ActorAction
	{
		private Actor _actor;
		private float _depth;

		public SinkUnderGround(ActorsResolver resolver, Actor actor) : base(resolver)
		{
			_actor = actor;
		}

		public override void Start()
		{
			base.Start();
			_resolver.events.OnUpdate += Handle_Update;
		}

		private void Handle_Update()
		{
			float step = _resolver.ctx.app.conf.combat.deathMovingUndergroundSpeed * Time.deltaTime;
			_depth += step;
			_actor.GetView().position -= new Vector3(0, step, 0);
			if (_depth >= View.UNDER_GROUND_DEPTH)
			{
				Finish();
			}
		}

		protected override void Release()
		{
			_resolver.events.OnUpdate -= Handle_Update;
			base.Release();
		}
	}

	private State _state;
	private View _view;
	private Autopilot _autopilot;

	public int idInt { get; private set; }

	public Actor(int id)
	{
		idInt = id;
	}

	public bool isAlive
	{
		get { return null != _state && _state.isAlive; }
	}

	public void Add(State state)
	{
		_state = state;
	}

	public void Add(View view)
	{
		_view = view;
	}

	public void Add(Autopilot autopilot)
	{
		_autopilot = autopilot;
	}

	public State GetState()
	{
		return _state;
	}

	public View GetView()
	{
		return _view;
	}

	public Autopilot GetAutopilot()
	{
		return _autopilot;
	}

	public Actor GetActor()
	{
		return this;
	}

	/// <summary>
	/// Stops the autopilot and removes the model from the scene.
	/// </summary>
	public void Destroy()
	{
		if (null != _autopilot)
		{
			_autopilot.Destroy();
		}
		if (null != _view)
		{
			_view.Destroy();
		}
	}
}
