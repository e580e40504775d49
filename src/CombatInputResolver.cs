/*
 * Turns touch input during a dungeon fight into hero selection, attack orders and move orders, and
 * builds and tears down the combat HUD. Start hooks ProcessInput to the app input adapter, actor
 * deaths and app pause, and Release unhooks them only if the process was started. In COMBAT mode a
 * tap casts a camera ray, sorts the actors it hits by how close they lie to the ray, and picks one
 * to select or attack; a drag becomes a CombatTouchMove kept in a list whose size turns slow
 * motion on and off. In TUTORIAL_INTRO mode only touch-downs are tracked: the first press and the
 * last release toggle slow motion and the skip text. CreateCombatUI must run before the pause and
 * skip members are used, and Start must run before inputMode is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CombatInputResolver : GameProcess {

	/// <summary>
	/// Used twice: as the minimum number of seconds between two accepted orders to one actor, and
	/// as the height offset of the selection marker above the selected actor.
	/// </summary>
	const float COMMAND_THRESHOLD = 0.2f;

	private GameObject   _combatUI;
	private GameObject  _pauseButton;

	private GameObject       _skipButton;

	private DungeonContext			_ctx;
	private ActorsResolver			_actorsResolver;
	private InputAdapter			_input;

	private  Actor				  _selectedActor;
	private  GameObject           _characterSelectionPrefab;
	private  GameObject			  _characterSelectionObject;

	private  GameObject           _lineObjectPrefab;

	public HeroReviveButtons 	reviveButtons;

	static string _uiPrefabName = "Hud/CombatUI";

	public static float touchRadius = 1.8f;

	/// <summary>
	/// Holds the Time.time at which each actor last had an order accepted; SendToAttack and
	/// SendToPoint read it to throttle repeat orders.
	/// </summary>
	public Dictionary<Actor, float> CommandTimes = new Dictionary<Actor, float>();

	//---[ Input state ]--------------------------------------------------------

	public enum InputMode {
		BLOCKED,
		COMBAT,
		TUTORIAL_INTRO,
		INPUT_MODES_COUNT
	}
	InputMode _inputMode = InputMode.COMBAT;

	/// <summary>
	/// Drags that began on an actor; a drag leaves this list through OnTouchMoveFinished, and slow
	/// motion runs while the list is non-empty.
	/// </summary>
	List<CombatTouchMove>   _activeCombatTouchMoves = new List<CombatTouchMove>();

	/// <summary>
	/// Presses held in tutorial intro mode, each with Handle_TouchDownRelease attached to its
	/// OnRelease.
	/// </summary>
	List<TouchDown>			_activeTouchDownEvents  = new List<TouchDown>();

	public List<Actor> touchedActors = new List<Actor>();


	//--------------------------------------------------------------------------
	//---[ Life Cycle ]---------------------------------------------------------

	public void PrecacheCombatUI() {
		// Loads the HUD prefab and warms the object cache with one instance, so CreateCombatUI can
		// take it from the cache.
		var prefab = AssetBundlesUtils.LoadPrefab(App.uiPath + _uiPrefabName);
		GameObjectCache.PrecacheGameObject (prefab, 1);
	}

	public CombatInputResolver(DungeonContext ctx) {
		_ctx = ctx;
		// The ActorsResolver must already be registered in the context's processes when this
		// object is built.
		_actorsResolver = _ctx.processes.Get<ActorsResolver>();
	}

	public bool pauseButtonActive {
		get {
			return _pauseButton.active;
		}
		set {
			_pauseButton.SetActiveRecursively(value);
		}
	}

	public void SetSkipButtonVisible(bool visible) {
		UnityUtils.SetVisible(_skipButton, visible);
	}

	public void CreateCombatUI() {
		_ctx.app.atMap 		= false;
		_ctx.app.inCombat 	= true;

		//---[ Create UI ]------------------------------------------------
		_combatUI = GameObjectCache.Instantiate(AssetBundlesUtils.LoadPrefab(App.uiPath + _uiPrefabName));
		_combatUI.transform.parent      = _ctx.app.uiCamera.transform;
		_combatUI.transform.localPosition = Vector3.zero;

		_pauseButton = UnityUtils.FindChild(_combatUI, "PauseButton");
		_pauseButton.GetComponent<ButtonProcessor>().OnButtonPressed += ShowPauseMenu;

		_skipButton = UnityUtils.FindChild(_combatUI, "SkipText");

		// The cheat, timer and options nodes are removed if the prefab has them; DestroyImmediate
		// takes them out at once, so the component searches below no longer find them.
		var cameraCheat = UnityUtils.FindChild(_combatUI, "UICameraCheatButton");
		if (cameraCheat != null) {
			GameObject.DestroyImmediate(cameraCheat);
		}

		var combatTimerUI = UnityUtils.FindChild(_combatUI, "CombatTimerUI");
		if (combatTimerUI != null) {
			GameObject.DestroyImmediate(combatTimerUI);
		}

		var optionsButton = UnityUtils.FindChild(_combatUI, "OptionsButton");
		if (optionsButton != null) {
			GameObject.DestroyImmediate(optionsButton);
		}

		var cameraCheatAnchor = UnityUtils.FindChild(_combatUI, "UICameraCheatAnchor");

		if (cameraCheatAnchor != null) {
			GameObject.DestroyImmediate(cameraCheatAnchor);
		}

		// Each screen-placement component in the HUD is pointed at the UI camera, so the HUD
		// anchors itself to that camera.
		EZScreenPlacement[] placements = _combatUI.GetComponentsInChildren<EZScreenPlacement>();

		foreach (var pl in placements) {
			pl.RenderCamera = _ctx.app.uiCamera;
		}

		reviveButtons = _combatUI.GetComponentInChildren<HeroReviveButtons>();

		reviveButtons.Initialize(_ctx.app);

		var pauseButton = _combatUI.GetComponentInChildren<PauseButton>();
		pauseButton.Initialize(_ctx.app);

	}

	void ShowPauseMenu() {

		// Opens the pause menu only when no dialog is queued, and first cancels drags and
		// ability-button drags so no order is left half done under the dialog.
		if (_ctx.app.dialogsQueue.IsEmpty()) {

			AbortAllTouchMoves();

			foreach (var item in AbilityButton.activeButtons) {
				item.CancelDrag();
			}

			PauseMenuDialog.ShowDialog(_ctx);
		}
	}

	void DestroyCombatUI() {

		if (null != _combatUI) {
			GameObjectCache.Destroy(_combatUI);
			GameObject.Destroy(_combatUI);
			// The references are cleared so that a second call does nothing.
			_combatUI = null;

			_skipButton   = null;
			_pauseButton  = null;
		}

	}

	protected override void Release() {

		// The subscriptions exist only after Start, so they are removed only when the process
		// reached the Started state.
		if (actionState == ActionState.Started) {

			UnityApplication.Instance().OnAppPause -= Handle_Interrupt;

			_actorsResolver.events.OnActorKilled -= Handle_ActorKilled;
			_input.OnAppInput -= ProcessInput;
			_input = null;

			_pauseButton = null;

			DestroyCombatUI();
			AbortAllTouchMoves();

			_activeCombatTouchMoves.Clear();
			RemoveAllDownTouches();
		}

		base.Release();
	}

	void RemoveAllTouches() {
		// Goes through the selectedActor setter, so the marker and ability icons of the old
		// selection are removed as well.
		selectedActor = null;
		AbortAllTouchMoves();
		_activeCombatTouchMoves.Clear();
	}

	void RemoveAllDownTouches() {

		// Each held press loses its OnRelease handler before the list is emptied, so a later
		// release no longer calls back into this object.
		_activeTouchDownEvents.ForEach((TouchDown td) => {
			td.OnRelease = null;
		});

		_activeTouchDownEvents.Clear();
	}

	public InputMode inputMode {
		get {
			return _inputMode;
		}
		// Setting the same mode does nothing. Leaving TUTORIAL_INTRO calls Handle_TouchUpLast
		// while _inputMode still holds the old mode, because that method acts only in intro mode;
		// this stops the intro slow motion. The input handler is removed and then added back
		// unless the new mode is BLOCKED, so it is never attached twice. Every change ends by
		// clearing the selection and aborting drags.
		set {
			var oldValue = _inputMode;

			if (oldValue == value) {
				return;
			}

			if (oldValue == InputMode.TUTORIAL_INTRO) {

				this.Handle_TouchUpLast();

				RemoveAllDownTouches();

				pauseButtonActive = true;
				SetSkipButtonVisible(false);
			}
			_inputMode = value;

			if (value == InputMode.TUTORIAL_INTRO) {
				pauseButtonActive = false;
				SetSkipButtonVisible(true);

			}

			_input.OnAppInput -= ProcessInput;

			if (value != InputMode.BLOCKED)
				_input.OnAppInput += ProcessInput;

			RemoveAllTouches();
		}
	}

	public GameObject lineObjectPrefab {
		get {
			return _lineObjectPrefab;
		}
	}
	
	public Actor selectedActor {
		// The old selection loses its marker (returned to the cache), its outline if it is still
		// alive, and its ability icons. A null or dead new value leaves nothing selected. A living
		// one gets icons, a friend outline, a sound, and a marker parented to its view, lifted by
		// COMMAND_THRESHOLD and scaled by its selectionSize.
		set {

			if (_selectedActor != null) {

				if (_characterSelectionObject != null) {
					_characterSelectionObject.transform.parent = null;
					GameObjectCache.Destroy(_characterSelectionPrefab, _characterSelectionObject);
				}
				if (_selectedActor.isAlive) {

					_selectedActor.GetView().SetSelfSelection(ActorAlignment.NONE);
				}
				_actorsResolver.abilityResolver.IconsVisible(_selectedActor, false);
			}

			if (value != null && value.isAlive ) {
				_selectedActor = value;

				_actorsResolver.abilityResolver.IconsVisible(_selectedActor, true);

				_selectedActor.GetView().SetSelfSelection(ActorAlignment.FRIEND);
				SoundManager.PlaySound("Select");
				_characterSelectionObject = GameObjectCache.Instantiate(_characterSelectionPrefab);
				_characterSelectionObject.transform.parent      = value.GetView().transform;
				_characterSelectionObject.transform.localPosition = new Vector3(0.0f, COMMAND_THRESHOLD, 0.0f);

				var selectionItem = _characterSelectionObject.GetComponent<CombatSelectionItem>();

				if (selectionItem != null) {
					selectionItem.SetScale(value.GetState().reference.selectionSize);
				}

			} else {
				_selectedActor = null;
			}
		}
		get {
			return _selectedActor;
		}
	}

	public override void Start() {
		_input = _ctx.app.inputAdapter;
		_input.OnAppInput += ProcessInput;

		_actorsResolver.events.OnActorKilled += Handle_ActorKilled;

		UnityApplication.Instance().OnAppPause	+= Handle_Interrupt;

		// The drag line and selection marker prefabs come from the global effects config; the
		// selectedActor setter needs the marker prefab.
		_lineObjectPrefab           = DungeonUtils.LoadFXPrefab(_ctx.app.conf.globalEffects.selectionCombatLineEffectName);
		_characterSelectionPrefab   = DungeonUtils.LoadFXPrefab(_ctx.app.conf.globalEffects.selectionCombatEffectName);


		base.Start();
	}

	//--------------------------------------------------------------------------

	#region Input Processing methods

	void ProcessInput(AppInput evt) {

		// Pointers that hit the UI are left to the UI and produce no combat input.
		if (_ctx.app.uiManager.DidAnyPointerHitUI()) {
			return;
		}

		// A time scale of zero means the game is frozen, so any drag still running is aborted
		// instead of being resolved.
		if (UnityEngine.Time.timeScale == 0.0f) {
			AbortAllTouchMoves();
			return;
		}
		if (_inputMode == InputMode.COMBAT) {
			// tap
			{
				var tap = evt as TouchTap;

				if (tap != null) {
					OnTap(tap.Position);
				}

			}

			// move
			{
				var tap_move = evt as TouchMove;

				if (tap_move != null) {
					// A drag is kept only if CombatTouchMove found an actor where it started;
					// otherwise it is dropped.
					CombatTouchMove ctm = new CombatTouchMove(
						this,
						_actorsResolver,
						tap_move
						);

					if (ctm.sourceActor != null) {

						// The first drag turns slow motion on; OnTouchMoveFinished turns it off
						// when the last drag leaves the list.
						if (_activeCombatTouchMoves.Count == 0) {
							// first move start SloMo
							_ctx.app.conf.slowMotion.StartTypicalDynamicSloMo(0);
						}

						_activeCombatTouchMoves.Add(ctm);

						ctm.OnFinish += OnTouchMoveFinished;
					}
				}
			}

		} else if (_inputMode == InputMode.TUTORIAL_INTRO) {

			// Overal touch process in intro

			// Tap
			{
				var down = evt as TouchDown;

				if (down != null) {
					_activeTouchDownEvents.Add(down);
					down.OnRelease += Handle_TouchDownRelease;

				}

			}

			// A count of one here is read as the first finger being down.
			if (_activeTouchDownEvents.Count == 1) {
				Handle_TouchDownFirst();
			}

		}
	}

	void Handle_TouchDownRelease(AppInput appInput) {
		// A release that is not a tracked press is ignored. When the last tracked press is
		// released, the intro returns to normal speed.
		var cTouchDown = appInput as TouchDown;

		if (cTouchDown != null && _activeTouchDownEvents.Contains(cTouchDown)) {
			cTouchDown.OnRelease -= Handle_TouchDownRelease;
			_activeTouchDownEvents.Remove(cTouchDown);
		}

		if (_activeTouchDownEvents.Count == 0) {
			Handle_TouchUpLast();
		}
	}

	void OnTap(Vector2 screenPosition) {
		// With nothing hit the selection is cleared. With a selection, a valid target is attacked
		// unless the selected actor is a healer; a tapped controllable actor becomes the new
		// selection. Without a selection, only a controllable actor can be selected.
		var actors = CollectActorsOnCameraRay(_ctx, screenPosition);

		var properActor = IdentifyProperActorForTap(actors);

		if (properActor != null) {
			if (selectedActor != null) {
				if (_actorsResolver.IsTarget(selectedActor, properActor) &&
					!selectedActor.GetState().healer
					) {

					SendToAttack(selectedActor, properActor);
				} else if (_actorsResolver.controllables.Contains(properActor)) {
					this.selectedActor = properActor;
					SoundManager.PlaySound(properActor.GetState().reference.tapSoundId);
				}
			} else if (_actorsResolver.controllables.Contains(properActor)) {
				this.selectedActor = properActor;
				SoundManager.PlaySound(properActor.GetState().reference.tapSoundId);
			}
		} else {
			this.selectedActor = null;
		}
	}

	public void SendToAttack(Actor instigator, Actor target) {
		// TryGetValue leaves 0 for an actor with no entry. Example: if the last order was at 10.00
		// and the new one comes at 10.15, the gap 0.15 is not above 0.2, so the order is ignored.
		// An accepted order selects the instigator, marks the target view, sends the autopilot to
		// attack and flags the actor as under control.
		float lastCommandTime = 0.0f;

		CommandTimes.TryGetValue(instigator, out lastCommandTime);

		if (Time.time - lastCommandTime > COMMAND_THRESHOLD && instigator.GetState().isControllable) {
			CommandTimes[instigator] = Time.time;

			selectedActor = instigator;

			target.GetView().OnTarget(instigator);

			instigator.GetAutopilot().Attack(target);

			instigator.GetState().underControl = true;
			SoundManager.PlaySound(instigator.GetState().reference.orderSoundId);
		}
	}

	public void SendToPoint(Actor instigator, UnityEngine.Vector3 point) {
		// Same throttle and controllability check as SendToAttack, but the autopilot moves to a
		// ground point and no target is marked.
		float lastCommandTime = 0.0f;

		CommandTimes.TryGetValue(instigator, out lastCommandTime);

		if (Time.time - lastCommandTime > COMMAND_THRESHOLD && instigator.GetState().isControllable) {
			CommandTimes[instigator] = Time.time;

			selectedActor = instigator;

			instigator.GetAutopilot().Move(point);

			instigator.GetState().underControl = true;
			SoundManager.PlaySound(instigator.GetState().reference.orderSoundId);
		}
	}

	public void OnTouchMoveFinished(CombatTouchMove combatTouchMove) {
		this._activeCombatTouchMoves.Remove(combatTouchMove);

		if (this._activeCombatTouchMoves.Count == 0 ) {
			// last move - stop SloMo
			_ctx.app.conf.slowMotion.StopTypicalDynamicSloMo(0);
		}

	}

	#endregion


	#region  Static methods for UI Collision detection

	/// <summary>
	/// Projects a screen position onto the plane and keeps only x and z as ground coordinates.
	/// </summary>
	public static Vector2 screen2ground(Plane plane, Camera camera, Vector3 mousePosition) {

		var position = Screen2Ground3D(plane, camera, mousePosition);

		return new Vector2(position.x, position.z);
	}

	public static Vector3 Screen2Ground3D(Plane plane, Camera camera, Vector3 mousePosition) {
		// Takes the point at the distance that Raycast writes to enter along the camera ray.
		Ray cursorRay = camera.ScreenPointToRay(mousePosition);
		float enter = 0.0f;
		plane.Raycast(cursorRay, out enter);
		return cursorRay.GetPoint(enter);
	}

	public static Vector2 screen2ground(Vector3 mousePosition) {
		// Finds the camera by the object name "DungeonCamera" on every call and uses the
		// horizontal plane at height zero as ground.
		var camera = GameObject.Find("DungeonCamera").GetComponent<Camera>();
		return screen2ground(new Plane(new Vector3(0.0f, 1.0f, 0.0f), 0.0f), camera, mousePosition);
	}

	public static Vector3 Screen2Ground3D(Vector3 mousePosition) {
		var camera = GameObject.Find("DungeonCamera").GetComponent<Camera>();
		return Screen2Ground3D(new Plane(new Vector3(0.0f, 1.0f, 0.0f), 0.0f), camera, mousePosition);
	}

	// Class for containing comparer function
	private class RaycastHitSelectionSorter : IComparer<RaycastHit> {

		private Vector3 _rayStart;
		private Vector3 _rayEnd;

		public RaycastHitSelectionSorter(Vector3 rayStart, Vector3 rayEnd) {
			_rayStart = rayStart;
			_rayEnd = rayEnd;
		}

		/// <summary>
		/// Sorts hits by how far each hit's capsule center lies from the ray line, so the actor
		/// most centred under the finger comes first, not the one nearest the camera. Each hit
		/// transform must have a CapsuleCollider.
		/// </summary>
		public int Compare(RaycastHit x, RaycastHit y) {

			var p1 = x.transform.position + x.transform.GetComponent<CapsuleCollider>().center;
			var p2 = y.transform.position + y.transform.GetComponent<CapsuleCollider>().center;

			float distOne = DungeonUtils.LinePointDist(_rayStart, _rayEnd, p1);
			float distTwo = DungeonUtils.LinePointDist(_rayStart, _rayEnd, p2);
			return distOne.CompareTo(distTwo);
		}
	}


	public static Actor[] CollectActorsOnCameraRay(DungeonContext dungeonCtx, Vector3 rayOrigin ) {

		// sort RaycastHit[]

		var Cam = dungeonCtx.processes.Get<DungeonCameraController>().mainCamera;

		var ray = Cam.ScreenPointToRay(rayOrigin);

		// Layer mask 1 limits the cast to layer 0, reaching as far as the camera's far-to-near
		// distance.
		var raycastHits = Physics.RaycastAll(ray, Cam.far - Cam.near, 1);

		var rayStart = ray.origin;
		// The line used for sorting runs to twice the distance of the first hit in the array, or
		// to 200 units when nothing was hit.
		var rayEnd = rayStart + ray.direction * (raycastHits.Length > 0 ? raycastHits[0].distance : 100.0f) * 2.0f;

		Array.Sort(raycastHits, new RaycastHitSelectionSorter(rayStart, rayEnd));

		Actor[] result = new Actor[raycastHits.Length];

		// RaycastHit for heroes equalise with player area hit.
		if (raycastHits.Length > 0) {
			// Hits without an ActorIdentifier leave null slots, which are dropped with dead actors
			// below, so the result can be shorter than the hit list.
			for (int i = 0; i < raycastHits.Length; i++) {
				var hit = raycastHits[i];
				var actorId = hit.collider.GetComponent<ActorIdentifier>();
				if (actorId == null || actorId.actor == null) {
					continue;
				}
				result[i] = actorId.actor;
			}

			// remove dead
			result = Array.FindAll(result, (Actor x) => {
				return x != null && x.isAlive;
			});
		}

		return result;
	}

	/// <summary>
	/// Without a selection it returns the first non-monster that is controllable. With a selection
	/// it returns the first controllable hero or any monster. It returns null if none match.
	/// </summary>
	public Actor IdentifyProperActorForTap(Actor[] actors) {
		if (selectedActor == null) {
			//select hero
			for (int i = 0; i < actors.Length; i++) {
				if (actors[i].GetState().team == Team.MONSTERS) {
					continue;
				}
				if (!_actorsResolver.controllables.Contains(actors[i])) {
					continue;
				}
				return actors[i];
			}
		} else {
			// select hero or any monster
			for (int i = 0; i < actors.Length; i++) {
				if ((actors[i].GetState().team == Team.HEROES && _actorsResolver.controllables.Contains(actors[i]))
					|| actors[i].GetState().team == Team.MONSTERS) {
					return actors[i];
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Without a start actor it returns the first non-monster, whether controllable or not. With
	/// one, it returns the first actor that the start actor may target.
	/// </summary>
	public Actor IdentifyProperActorForMove(Actor[] actors, Actor touchStartActor) {

		if (actors.Length == 0) {
			return null;
		}

		if (touchStartActor == null) {
			//select hero
			for (int i = 0; i < actors.Length; i++) {
				if (actors[i].GetState().team == Team.MONSTERS) {
					continue;
				}

				return actors[i];
			}
		} else {
			for (int i = 0; i < actors.Length; i++) {

				if (!_actorsResolver.IsTarget(touchStartActor, actors[i])) {
					continue;
				}

				return actors[i];
			}
		}

		return null;
	}

	#endregion


	#region Ability methods

	public void AbortAllTouchMoves() {
		// Always aborts the first drag in the list; the loop ends only because Abort makes the
		// drag leave the list through OnTouchMoveFinished.
		while (_activeCombatTouchMoves.Count > 0) {
			_activeCombatTouchMoves[0].Abort();
		}
	}

	public void Handle_AbilityBtnReleased(AbilityButton ui) {
		// Ability-button events reach the ability resolver only in COMBAT mode.
		if (inputMode == InputMode.COMBAT) {
			_actorsResolver.abilityResolver.Handle_AbilityBtnReleased(ui);
		}
	}

	public void Handle_AbilityBtnDrop(AbilityButton ui, Vector3 position) {
		if (inputMode == InputMode.COMBAT) {
			_actorsResolver.abilityResolver.Handle_AbilityBtnDrop(ui, position);
		}
	}

	public void Handle_AbilityBtnDragStarted(AbilityButton ui) {
		if (_inputMode == InputMode.COMBAT) {
			_actorsResolver.abilityResolver.Handle_AbilityBtnDragStarted(ui);
		}
	}

	#endregion

	public void Handle_TouchDownFirst() {
		// In intro mode the first press starts the intro slow motion and hides the skip text.
		if (_inputMode == InputMode.TUTORIAL_INTRO) {
			_ctx.app.conf.slowMotion.StartDynamicSloMo(1.0f, 5.0f);
			SetSkipButtonVisible(false);
		}
	}

	public void Handle_TouchUpLast() {
		// The last release in intro mode stops that slow motion and shows the skip text again.
		if (_inputMode == InputMode.TUTORIAL_INTRO) {
			_ctx.app.conf.slowMotion.StopDynamicSloMo(1.0f, 1.0f);
			SetSkipButtonVisible(true);
		}
	}

	#region Events Handlers

	public void Handle_ActorKilled(Actor actor) {
		// A dead selected actor is deselected. Its drags are aborted; the index steps back because
		// each abort removes that drag from the list and moves the later ones down a slot.
		if (actor == _selectedActor) {
			selectedActor = null;
		}

		if (_activeCombatTouchMoves.Count > 0) {

			for (int i = 0; i < _activeCombatTouchMoves.Count; i++)
			{
				var cctMove = _activeCombatTouchMoves[i];

				if (cctMove.sourceActor == actor) {
					cctMove.Abort();
					--i;
				}
			}
		}
	}

	/// <summary>
	/// The pause flag is not read: every pause notification aborts drags and clears the selection.
	/// </summary>
	public void Handle_Interrupt(bool pause) {
		AbortAllTouchMoves();
		selectedActor = null;
	}

	#endregion

}
