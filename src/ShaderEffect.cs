/*
 * Drives a sprite material's tint colour and shader to show flash, blink, highlight and disabled
 * states. Flash starts a timed pulse that Update fades along a sine curve. When the pulse ends,
 * Update restores the look that shaded and blinking call for. Blinking swaps in an animated blink
 * shader only while the sprite is shaded and not flashing. The shaded setter and SetHighlighting
 * reapply the tint for each new combination, switching back to the Selection shader when
 * highlighted or disabled.
 */
using UnityEngine;

public class ShaderEffect : MonoBehaviour 
{
	private SpriteRoot view;

	void Awake()
	{
		view = GetComponent<SpriteRoot>();
	}

	private static Color usualColour = new Color(0,0,0,0);
	/// <summary>
	/// A grey tint added while highlighted; its alpha is 0, like the other tints.
	/// </summary>
	private static Color highlightingColour = new Color(0.2f,0.2f,0.2f,0);
	
	private static float flashTime = 1.15f;
	private float _flashTimeLeft = 0;
	
	public void Flash()
	{
		_flashTimeLeft = flashTime;
		// The flash drops the blink shader; Update starts it again when the pulse ends, if the
		// sprite is still shaded and blinking.
		StopBlinking();
	}
	
	private static float maxSaturation = 0.5f;
	
	void Update()
	{
		if (_flashTimeLeft > 0) 
		{
			_flashTimeLeft -= Time.deltaTime;
			// The timer falls from 1.15 to 0, so the sine argument moves from π to 0 and the tint
			// rises, then falls. With 0.575 s left it is sin(π/2) × 0.5 = 0.5, the peak.
			float saturation = Mathf.Sin(_flashTimeLeft / flashTime * Mathf.PI) * maxSaturation;
			Color flashingColor = new Color(saturation, saturation, saturation, 0);
			
			view.renderer.material.SetColor("_TintColor", flashingColor);
			
			// Once the timer drops below zero, the end state overwrites the last pulse tint: blink
			// or the usual tint when shaded, the disabling tint otherwise.
			if (_flashTimeLeft < 0)
			{
				if (_shaded)
				{
					if (blinking)
						StartBlinking();
					else
						view.renderer.material.SetColor("_TintColor", ButtonProcessor.usualColour);
				}
				else 
				{
					view.renderer.material.SetColor("_TintColor", ButtonProcessor.disablingColour);
				}
			}
		}
	}
	
	private bool _blinking;
	public bool blinking
	{
		get { return _blinking; }
		
		set 
		{
			_blinking = value;
			
			// Blinking starts only when shaded and no flash is running. In every other case the
			// Selection shader is set, and a running flash restarts the blink when it ends.
			if (_blinking && _flashTimeLeft <= 0 && _shaded)
				StartBlinking();
            else
                StopBlinking();
		}
	}
	
	private void StartBlinking()
	{
		Material mat = view.renderer.material;
		mat.shader = Shader.Find("EpicHeroes/UI/UIAnimatedBlink");
		mat.SetFloat("_Multiplier", 0.3f);
		mat.SetFloat("_TimeDelayX", 0.3f);
		mat.SetFloat("_TimeDelayY", 0.3f);
		mat.SetFloat("_TimeShift", 2.0f);
		mat.SetFloat("_Duration", 3.5f);
		mat.SetFloat("_BlinkDuration", 0.35f);
		view.renderer.material = mat;
	}
	
	private void StopBlinking()
	{
		Material mat = view.renderer.material;
		mat.shader = Shader.Find("EpicHeroes/UI/Selection");
		view.renderer.material = mat;
	}

	private bool _highlighted;
	/// <summary>
	/// Starts enabled and not highlighted.
	/// </summary>
	private bool _shaded = true;
	
	public bool shaded
	{
		get { return _shaded; }
		set 
		{
			// Only a real change reapplies visuals. On re-enabling, a highlight takes priority
			// over blinking.
			if(value != _shaded) 
			{
				_shaded = value;
				if (value) {
					if (_highlighted) 
					{
						if (_blinking) 
							StopBlinking();
						view.renderer.material.SetColor("_TintColor", highlightingColour);
					}
					else if(blinking)
						StartBlinking();
					else
						view.renderer.material.SetColor("_TintColor", ButtonProcessor.usualColour);
				}
				else {
					// A disabled sprite never blinks and shows the disabling tint.
					if(blinking) 
						StopBlinking();
					view.renderer.material.SetColor("_TintColor", ButtonProcessor.disablingColour);
				}
			}
		}
	}
	
	public void SetEnabled()
	{
		shaded = true;
	}
	
	public void SetDisabled()
	{
		shaded = false;
	}
	
	public void SetHighlighting(bool highlight) {
		// Unhighlighting restores blink or the usual tint if shaded, and the disabling tint
		// otherwise.
		if(highlight != _highlighted) {
			_highlighted = highlight;
			if(_highlighted) {
				if(_blinking) 
					StopBlinking();
				view.renderer.material.SetColor("_TintColor", highlightingColour);
			}
			else if(_shaded) {
				if(_blinking)
					StartBlinking();
				else
					view.renderer.material.SetColor("_TintColor", ShaderEffect.usualColour);
			}
			else {
				if(blinking) 
					StopBlinking();
				view.renderer.material.SetColor("_TintColor", ButtonProcessor.disablingColour);
			}
		}
	}

}
