/*
 * Runs one on-screen ability button. It shows the ability texture, a cooldown bar with grayscale,
 * and flash and pulse animations, and it turns the UI button's pointer and drag-drop events into
 * the released, drop and drag-started callbacks. SetAbility must run first, because Init caches
 * the UI button and the transforms that most other members use. A static list tracks buttons in
 * the middle of a drag, and a static size is taken from the first button to wake. During a drag, a
 * marker from SetMarkerParameters follows the pointer on the ground and is destroyed on drop, on
 * cancel, when the button is hidden, or in Release.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class AbilityButton : MonoBehaviour
{
	/// <summary>
	/// Buttons in the middle of a drag. A button is added on drag Begin and removed on Dropped, on
	/// Cancelled, by CancelDrag, or when it is dropped while inactive.
	/// </summary>
	private static List<AbilityButton> _activeButtons = new List<AbilityButton>();
	/// <summary>
	/// Translucent grey tint that Lock applies to the ability sprite.
	/// </summary>
	private static Color colourOfUnavailable = new Color(0.8f, 0.8f, 0.8f, 0.4f);
	public static float spacingCoefficient = 0.3f;
	/// <summary>
	/// Base button size shared by all instances, set once by the first Awake; Size returns zero
	/// until then.
	/// </summary>
	private static Vector2? _size = null;
	public Action<AbilityButton> OnAbilityBtnReleased;
	public Action<AbilityButton, Vector3> OnAbilityBtnDrop;
	public Action<AbilityButton> OnAbilityBtnDragStarted;
	public SimpleSprite abilitySprite;
	public UIProgressBar progressBar;
	public Transform dragableArrow;
	public ButtonProcessor mainButton;
	public ButtonProcessor lockButton;
	public bool dontResizeWhileInactive;
	private UIButton _button;
	private Transform _buttonTransform;
	private Transform _markerTransform;
	private Transform _imageTransform;
	private Transform _progressTransform;
	/// <summary>
	/// The particle start size before SetMarkerParameters scaled it by the radius, so DestroyMarker
	/// can put it back before handing the marker to GameObjectCache.Destroy.
	/// </summary>
	private float _originStartSize;
	/// <summary>
	/// Farthest distance the button got from _startPos during the current drag; Begin resets it to
	/// zero.
	/// </summary>
	private float _maxDelta;
	private bool _dragable;
	private float _flashTimeLeft;
	private float _resizeTimeLeft;
	private Material _imageMaterial;
	private bool _grayscaleEnabled;
	public float flashTime = 0.5f;
	public float maxSize = 1.1f;
	public float resizeTime = 0.5f;
	public float maxSaturation = 1f;
	private bool _active = true;
	private bool _visible = true;
	/// <summary>
	/// For non-draggable buttons this is the pointer position at press; for draggable ones it is
	/// the button's world position at drag Begin.
	/// </summary>
	private Vector3 _startPos = Vector3.zero;
	private string _textureName = string.Empty;
	public static IList<AbilityButton> activeButtons
	{
		get
		{
			// A read-only view of the live list, so callers see later additions and removals but
			// cannot change the list.
			return AbilityButton._activeButtons.AsReadOnly();
		}
	}
	public int id
	{
		get;
		set;
	}
	/// <summary>
	/// Each change starts a flash. Going inactive fills the progress bar and blocks dragging, and
	/// going active restores the draggable flag from SetAbility; this needs Init to have run.
	/// </summary>
	public bool buttonActive
	{
		get
		{
			return this._active;
		}
		set
		{
			if (this._active == value)
			{
				return;
			}
			this._active = value;
			this.Flash();
			if (this._active)
			{
				this._button.IsDraggable = this._dragable;
			}
			else
			{
				this._button.IsDraggable = false;
				this.progressBar.Value = 1f;
			}
		}
	}
	public bool visible
	{
		get
		{
			return this._visible;
		}
		set
		{
			if (value == this._visible)
			{
				return;
			}
			// Hiding or showing the button also drops any ground marker.
			base.gameObject.SetActiveRecursively(value);
			this.DestroyMarker();
			this._visible = value;
		}
	}
	public static Vector2 Size()
	{
		return (!AbilityButton._size.HasValue) ? new Vector2(0f, 0f) : AbilityButton._size.Value;
	}
	private void Awake()
	{
		// Only the first instance to wake records the progress bar size; later buttons reuse it.
		if (!AbilityButton._size.HasValue)
		{
			AbilityButton._size = new Vector2?(new Vector2(this.progressBar.width, this.progressBar.height));
		}
	}
	public Vector2 CurrentSize()
	{
		// The base bar size scaled by this button's local scale, for example 100x80 at scale 1.1
		// gives 110x88.
		return new Vector2(this.progressBar.width * base.transform.localScale.x, this.progressBar.height * base.transform.localScale.y);
	}
	public void SetSize(Vector2 size)
	{
		// Does nothing before SetAbility, because _button is assigned in Init.
		if (this._button != null)
		{
			this._button.width = size.x;
			this._button.height = size.y;
		}
	}
	/// <summary>
	/// Unlike the buttonActive setter, this starts no flash and leaves IsDraggable unchanged.
	/// </summary>
	public void Enable()
	{
		this.progressBar.Value = 0f;
		this._active = true;
	}
	public void Disable()
	{
		this.progressBar.Value = 1f;
		this._active = false;
		this._button.IsDraggable = false;
	}
	public void Lock()
	{
		UnityUtils.SetVisible(this.lockButton.gameObject, true);
		// In Unity, renderer.material returns this renderer's own material instance, so the shader
		// swap affects only this sprite.
		Material material = this.abilitySprite.renderer.material;
		material.shader = Shader.Find("EpicHeroes/UI/Selection");
		this.abilitySprite.renderer.material = material;
		this.abilitySprite.Color = AbilityButton.colourOfUnavailable;
	}
	public void SetAbility(string textureName, bool dragable, bool locked)
	{
		// An empty name keeps the current texture, but the draggable flag, the stored name and
		// Init still apply.
		if (textureName != string.Empty)
		{
			Texture2D image = AssetBundlesUtils.CheckLoadAndInstantiateTexture(App.uiTexturesPath + "Abilities/" + textureName);
			this.abilitySprite.SetTexture(image);
			this.abilitySprite.SetUVs(new Rect(0f, 0f, 1f, 1f));
		}
		this._dragable = dragable;
		this._textureName = textureName;
		if (dragable)
		{
			this.dragableArrow.localScale = Vector3.one;
		}
		else
		{
			this.dragableArrow.localScale = Vector3.zero;
		}
		// Init runs last so it sees the new _dragable value when it sets up the drag delegate.
		this.Init();
	}
	public void SetCooldownProgress(float cooldown, float cooldownLeft)
	{
		// The share of cooldown still left: with a cooldown of 10 and 2.5 left, the bar shows 0.25
		// and grayscale turns on; with 0 left, the bar is empty and grayscale turns off.
		float progress = cooldownLeft / cooldown;
		this.progressBar.Value = progress;
		this.grayscaleEnabled = (progress > 0f);
	}
	public void SetMarkerParameters(GameObject prefab, float radius)
	{
		// Replaces any earlier marker, so at most one marker exists per button.
		if (this._markerTransform)
		{
			GameObjectCache.Destroy(this._markerTransform.gameObject);
			this._markerTransform = null;
		}
		this._markerTransform = GameObjectCache.Instantiate(prefab).transform;
		ParticleSystem componentInChildren = this._markerTransform.gameObject.GetComponentInChildren<ParticleSystem>();
		// A marker without particles is scaled to the diameter (radius 3 gives scale 6); otherwise
		// the particle start size is multiplied by the radius and its original value is kept.
		if (null == componentInChildren)
		{
			this._markerTransform.localScale = new Vector3(2f * radius, 2f * radius, 2f * radius);
		}
		else
		{
			this._originStartSize = componentInChildren.startSize;
			componentInChildren.startSize *= radius;
		}
	}
	public override string ToString()
	{
		return "Ability " + this._textureName + " button";
	}
	public void CancelDrag()
	{
		// Only draggable buttons are in the drag list; no callback fires.
		if (this._dragable)
		{
			this.DestroyMarker();
			AbilityButton._activeButtons.Remove(this);
		}
	}
	/// <summary>
	/// Registers the input delegates; calling SetAbility again keeps a single registration.
	/// </summary>
	private void Init()
	{
		this._progressTransform = this.progressBar.transform;
		// The lock overlay and the main hit area are sized to the ability sprite, and the main
		// button's own mesh is hidden so that only the sprite shows.
		this.lockButton.uiButton.width = this.abilitySprite.width;
		this.lockButton.uiButton.height = this.abilitySprite.height;
		UnityUtils.SetVisible(this.lockButton.gameObject, false);
		this._button = this.mainButton.uiButton;
		this._button.width = this.abilitySprite.width;
		this._button.height = this.abilitySprite.height;
		this._button.GetComponent<MeshRenderer>().enabled = false;
		this._button.RemoveInputDelegate(new EZInputDelegate(this.ButtonTaped));
		this._button.AddInputDelegate(new EZInputDelegate(this.ButtonTaped));
		this._button.IsDraggable = this._dragable;
		if (this._dragable)
		{
			this._button.SetDragDropDelegate(new EZDragDropDelegate(this.DragDropDelegate));
		}
		this._buttonTransform = this._button.transform;
		this._imageTransform = this.abilitySprite.transform;
		// Starts with an empty bar and a black, fully transparent bar tint.
		this.progressBar.Value = 0f;
		float num = 0f;
		Color color = new Color(num, num, num, 0f);
		this.progressBar.renderer.material.SetColor("_TintColor", color);
		// The material cached here is the one Update tints during a flash.
		this._imageMaterial = this.abilitySprite.renderer.material;
		// Sets the same value that grayscaleEnabled uses when grayscale is off, which matches the
		// initial false _grayscaleEnabled.
		this.abilitySprite.renderer.material.SetFloat("_GrayLineX", 1f);
	}
	private void Flash()
	{
		this._flashTimeLeft = this.flashTime;
		// The progress bar stays hidden while the flash runs; Update shows it again when the timer
		// runs out.
		this.progressBar.renderer.enabled = false;
	}
	private void Resize()
	{
		this._resizeTimeLeft = this.resizeTime;
	}
	private void Update()
	{
		if (this._flashTimeLeft > 0f)
		{
			this._flashTimeLeft -= Time.deltaTime;
			// With t as the fraction of time left (1 down to 0), the tint is cos(1 - 2t) times
			// maxSaturation; at 1 saturation it goes 0.54, then 1 at the midpoint, then 0.54, and
			// then resets to 0.
			float tint = Mathf.Cos(-2f * (this._flashTimeLeft / this.flashTime) + 1f) * this.maxSaturation;
			Color color = new Color(tint, tint, tint, 0f);
			this._imageMaterial.SetColor("_TintColor", color);
			if (this._flashTimeLeft < 0f)
			{
				this._imageMaterial.SetColor("_TintColor", new Color(0f, 0f, 0f, 0f));
				this.progressBar.renderer.enabled = true;
			}
		}
		if (this._resizeTimeLeft > 0f)
		{
			this._resizeTimeLeft -= Time.deltaTime;
			// The same curve drives the scale between 1 and maxSize; at 1.1 it goes 1.054, then
			// 1.1, then 1.054, and then snaps back to 1.
			float scale = Mathf.Cos(-2f * (this._resizeTimeLeft / this.resizeTime) + 1f) * (this.maxSize - 1f) + 1f;
			this._imageTransform.localScale = new Vector3(scale, scale, 1f);
			if (this._resizeTimeLeft < 0f)
			{
				this._imageTransform.localScale = Vector3.one;
			}
		}
	}
	private void ButtonTaped(ref POINTER_INFO ptr)
	{
		// A press records the start point (for non-draggable buttons) and starts the pulse, except
		// on inactive buttons when dontResizeWhileInactive is set; after that, inactive buttons
		// ignore the event.
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{
			if (!this._dragable)
			{
				this._startPos = ptr.devicePos;
			}
			if (!this.dontResizeWhileInactive || this._active)
			{
				this.Resize();
			}
		}
		if (!this._active)
		{
			return;
		}
		if (this._dragable)
		{
			if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
			{
				LangUtils.InvokeEvent<AbilityButton>(this.OnAbilityBtnReleased, this);
				this.Flash();
			}
		}
		else
		{
			if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
			{
				this.Flash();
				LangUtils.InvokeEvent<AbilityButton>(this.OnAbilityBtnReleased, this);
			}
			if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE)
			{
				// A release fires only when the pointer moved less than _maxDelta from where it
				// was pressed.
				float magnitude = (ptr.devicePos - this._startPos).magnitude;
				if (magnitude < this._maxDelta)
				{
					this.Flash();
					LangUtils.InvokeEvent<AbilityButton>(this.OnAbilityBtnReleased, this);
					this._startPos = Vector3.zero;
				}
			}
		}
	}
	private void DragDropDelegate(EZDragDropParams parms)
	{
		if (!this._active)
		{
			// An inactive button only cleans up when its drag ends, and it fires no callbacks.
			if (parms.evt == EZDragDropEvent.Dropped || parms.evt == EZDragDropEvent.Cancelled)
			{
				this.DestroyMarker();
				AbilityButton._activeButtons.Remove(this);
			}
			return;
		}
		switch (parms.evt)
		{
		case EZDragDropEvent.Begin:
			AbilityButton._activeButtons.Add(this);
			this._startPos = this._buttonTransform.position;
			this._maxDelta = 0f;
			LangUtils.InvokeEvent<AbilityButton>(this.OnAbilityBtnDragStarted, this);
			break;
		case EZDragDropEvent.Update:
		{
			// Tracks the farthest distance so far, which lets Dropped tell a tap apart from a drag
			// that came back.
			float magnitude = (this._startPos - this._buttonTransform.position).magnitude;
			if (this._maxDelta < magnitude)
			{
				this._maxDelta = magnitude;
			}
			if (this._markerTransform != null)
			{
				this._markerTransform.position = CombatInputResolver.Screen2Ground3D(parms.ptr.devicePos);
			}
			break;
		}
		case EZDragDropEvent.Dropped:
		{
			this.DestroyMarker();
			float magnitude = (this._startPos - this._buttonTransform.position).magnitude;
			// With a sprite width of 100: ending 60 away counts as a drop at the ground point;
			// ending 10 away with a maximum of 30 counts as a release; ending 10 away after
			// reaching 70 fires nothing.
			if (magnitude > this.abilitySprite.width / 2f)
			{
				LangUtils.InvokeEvent<AbilityButton, Vector3>(this.OnAbilityBtnDrop, this, CombatInputResolver.Screen2Ground3D(parms.ptr.devicePos));
			}
			else if (this._maxDelta < this.abilitySprite.width / 2f)
			{
				LangUtils.InvokeEvent<AbilityButton>(this.OnAbilityBtnReleased, this);
			}
			AbilityButton._activeButtons.Remove(this);
			break;
		}
		case EZDragDropEvent.Cancelled:
			this.DestroyMarker();
			AbilityButton._activeButtons.Remove(this);
			break;
		}
	}
	private void DestroyMarker()
	{
		if (this._markerTransform == null)
		{
			return;
		}
		ParticleSystem component = this._markerTransform.gameObject.GetComponentInChildren<ParticleSystem>();
		if (null != component)
		{
			// Restores the start size that SetMarkerParameters multiplied, before the object is
			// destroyed.
			component.startSize = this._originStartSize;
		}
		GameObjectCache.Destroy(this._markerTransform.gameObject);
		this._markerTransform = null;
	}
	public void Release()
	{
		// Tears the button down in order: it ends any drag, removes the marker and delegates,
		// drops the callbacks, and destroys the main button component. Members that use _button
		// cannot be called afterwards.
		this._button.gameObject.SetActiveRecursively(false);
		this._button.CancelDrag();
		this.DestroyMarker();
		this._button.RemoveInputDelegate(new EZInputDelegate(this.ButtonTaped));
		if (this._dragable)
		{
			this._button.RemoveDragDropDelegate(new EZDragDropDelegate(this.DragDropDelegate));
		}
		this.OnAbilityBtnReleased = null;
		this.OnAbilityBtnDrop = null;
		this.OnAbilityBtnDragStarted = null;
		this._button = null;
		UnityEngine.Object.Destroy(this.mainButton);
		this.mainButton = null;
	}
	public bool grayscaleEnabled
	{
		get
		{
			return this._grayscaleEnabled;
		}
		set
		{
			// The material is written only when the value changes, so repeated calls with the same
			// value leave it untouched.
			if (value != this._grayscaleEnabled)
			{
				if (value)
				{
					this.abilitySprite.renderer.material.SetFloat("_GrayLineX", 0f);
				}
				else
				{
					this.abilitySprite.renderer.material.SetFloat("_GrayLineX", 1f);
				}
				this._grayscaleEnabled = value;
			}
		}
	}
}
