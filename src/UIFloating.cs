/*
 * Floating text that flashes and swells when it appears, drifts at a set velocity, fades out, then
 * raises OnFinish. Nothing here advances it by itself: the owner must call Tick with a time step.
 * Awake captures the transform and base scale, and OnEnable resets the age so a reused object
 * plays again.
 */
using System;
using UnityEngine;

public class UIFloating : MonoBehaviour
{
	/// <summary>
	/// Awake adds an empty handler, so Finish can invoke it without a null check.
	/// </summary>
	public event Action<UIFloating> OnFinish;

	public SpriteText _shadowTextObject;
	public SpriteText title;
	public Color shadowColor = new Color(0, 0, 0, 0.7f);

	protected Transform _transform;
	protected Vector3 _baseScale;

	protected Vector3 _velocity;

	protected float _currentScale;

	public string captionText
	{
		get { return title.Text; }
		set
		{
			title.Text = value;
			if (_shadowTextObject != null) _shadowTextObject.Text = value;
		}
	}

	public Vector3 velocity
	{
		get { return _velocity; }
		set { _velocity = value; }
	}

	protected Color _mainColor = Color.white;

	protected float _age;

	public bool hasFinished
	{
		get { return _age >= _activeTime; }
	}

	protected float _activeTime = 3.0f;

	protected float _fadingStartTime = 1.0f;

	public Vector3 position
	{
		get { return _transform.position; }
		set { _transform.position = value; }
	}

	/// <summary>
	/// Scales relative to the localScale captured in Awake, not the current one.
	/// </summary>
	public float scale
	{
		get { return _currentScale; }
		set
		{
			_currentScale = value;
			_transform.localScale = _baseScale * _currentScale;
		}
	}

	public float startEffectDuration = 1f;
	public float startEffectStrength = 1f;

	public virtual Color color
	{
		get { return _mainColor; }
		set
		{
			_mainColor = value;
			title.SetColor(value);
		}
	}

	public GameObject gameObject
	{
		get { return base.gameObject; }
	}

	protected bool _useShadow;

	/// <summary>
	/// Only the shadow renderer is toggled; the shadow colour is still updated each tick.
	/// </summary>
	public bool useShadowedText
	{
		get { return _useShadow; }
		set
		{
			_useShadow = value;
			if (_shadowTextObject != null)
			{
				_shadowTextObject.renderer.enabled = value;
			}
		}
	}

	protected virtual void Awake()
	{
		OnFinish += DefaultOnFinishHandler;

		_transform = transform;
		_baseScale = _transform.localScale;
	}

	void OnEnable()
	{
		_age = 0;
	}

	public void SetTimes(float activeTime, float fadingTime)
	{
		_activeTime = activeTime;
		_fadingStartTime = fadingTime;
	}

	public void SetStyle(UIFloatingManager.Style style)
	{
		color = style.color;
		scale = style.scale;
		velocity = style.velocity;
		useShadowedText = style.useShadow;
		SetTimes(style.timeActive, style.fadingStartTime);
	}

	protected virtual void UpdateAge(float deltaTime)
	{
		_age += deltaTime;

		Color newColor;
        
		// Effect при старте
		if (_age < startEffectDuration)
		{
			// Sine over 0 to π rises to full strength at mid-effect and returns to 0. With
			// duration 1, strength 1 and age 0.5, the coefficient is 1: scale becomes base ×
			// (scale + 1) and the colour is fully white.
			float startEffectCoef = startEffectStrength*Mathf.Sin((_age/startEffectDuration)*Mathf.PI);
			_transform.localScale = _baseScale * (_currentScale + startEffectCoef);
			newColor = Color.Lerp(_mainColor, Color.white, startEffectCoef);
		}
		else if (_age > _fadingStartTime)
		{
			// Alpha falls linearly to 0 at _activeTime. With defaults 1 and 3, age 2 gives factor
			// 1 − 1/2 = 0.5. During any overlap the start effect takes priority.
			float newAlpha = _mainColor.a*(1 - (_age - _fadingStartTime)/(_activeTime - _fadingStartTime));

			newColor = new Color(_mainColor.r, _mainColor.g, _mainColor.b, newAlpha);
		}
		else newColor = _mainColor;

		SetIntermediateColor(newColor);

		_transform.position += _velocity*deltaTime;
	}

	public virtual void Tick(float deltaTime)
	{
		UpdateAge(deltaTime);

		if (_age >= _activeTime)
		{
			Finish();
		}
	}

	protected virtual void SetIntermediateColor(Color color)
	{
		title.SetColor(color);

		if (_shadowTextObject != null)
		{
			Color col = shadowColor;
			// The shadow fades together with the text by scaling its own alpha.
			col.a *= color.a;
			_shadowTextObject.SetColor(col);
		}

	}

	protected void Finish()
	{
		OnFinish(this);
	}

	protected void DefaultOnFinishHandler(UIFloating floating)
	{
	}
}
