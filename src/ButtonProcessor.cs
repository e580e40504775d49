using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns the taps of the UIButton beside it into OnButtonPressed, tints the button while it is
/// held, disables and blinks it, hands drags on to the scroll list it lies in, and keeps the
/// global button lock (all buttons, or all but the ones a tutorial step waits for).
/// </summary>
[RequireComponent(typeof(UIButton))]
public class ButtonProcessor : MonoBehaviour
{
    public static Color usualColour = new Color(0f, 0f, 0f, 0f);
    public static Color highlightingColour = new Color(0.5f, 0.5f, 0.5f, 0f);
    public static Color disablingColour = new Color(-0.5f, -0.5f, -0.5f, 0f);
    public static Color textUsualColour = Color.white;
    public static Color textDisableColour = Color.gray;

    /// <summary>
    /// While set, taps are ignored except on the buttons a lock-until-click waits for.
    /// </summary>
    public static bool buttonsLocked;

    /// <summary>
    /// The button tapped last.
    /// </summary>
    public static ButtonProcessor lastPressedButton;

    private static List<ButtonProcessor> _unlockingButtons;

    /// <summary>
    /// Tints the button while it is held.
    /// </summary>
    public bool pressHighlightingEnabled = true;

    /// <summary>
    /// Occurs on a tap that gets through.
    /// </summary>
    public event Action OnButtonPressed;

    /// <summary>
    /// Occurs with true when the button is pressed and with false when it is let go.
    /// </summary>
    public event Action<bool> OnPressDetected;

    private UIButton _uiButton;
    private IUIObject _scrollList;
    private bool _buttonEnabled = true;
    private bool _blinking;

    public UIButton uiButton
    {
        get { return null == _uiButton ? _uiButton = GetComponent<UIButton>() : _uiButton; }
    }

    public Vector2 size
    {
        get { return new Vector2(uiButton.width, uiButton.height); }
    }

    public bool buttonEnebled
    {
        get { return _buttonEnabled; }
        set
        {
            if (value == _buttonEnabled)
            {
                return;
            }
            _buttonEnabled = value;
            if (_blinking)
            {
                SetBlinkShader(value);
            }
            SetTint(value ? usualColour : disablingColour);
        }
    }

    public bool blinking
    {
        get { return _blinking; }
        set
        {
            _blinking = value;
            SetBlinkShader(_blinking && _buttonEnabled);
        }
    }

    /// <summary>
    /// Locks every button but these until one of them is tapped.
    /// </summary>
    public static void SetUILockUntilClick(List<ButtonProcessor> buttons)
    {
        _unlockingButtons = buttons;
        buttonsLocked = true;
    }

    /// <summary>
    /// Releases any button lock.
    /// </summary>
    public static void ResetLock()
    {
        _unlockingButtons = null;
        buttonsLocked = false;
    }

    /// <summary>
    /// Locks every other button until this one is tapped.
    /// </summary>
    public void SetUILockUntilClick()
    {
        SetUILockUntilClick(new List<ButtonProcessor> { this });
    }

    public void SetEnabled()
    {
        buttonEnebled = true;
    }

    public void SetDisabled()
    {
        buttonEnebled = false;
    }

    /// <summary>
    /// Drags that start on the button move this scroll list.
    /// </summary>
    public void SetScrollList(IUIObject scrollList)
    {
        _scrollList = scrollList;
    }

    protected virtual void Awake()
    {
        if (uiButton != null)
        {
            uiButton.AddInputDelegate(ButtonInput);
        }
    }

    private void ButtonInput(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.PRESS:
                PressDetected(true);
                break;
            case POINTER_INFO.INPUT_EVENT.RELEASE:
            case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
                PressDetected(false);
                break;
            case POINTER_INFO.INPUT_EVENT.DRAG:
                if (_scrollList != null)
                {
                    _scrollList.OnInput(ptr);
                }
                break;
            case POINTER_INFO.INPUT_EVENT.TAP:
                PressDetected(false);
                Tapped();
                break;
        }
    }

    private void PressDetected(bool pressed)
    {
        if (pressHighlightingEnabled && _buttonEnabled)
        {
            SetTint(pressed ? highlightingColour : usualColour);
        }
        LangUtils.InvokeEvent(OnPressDetected, pressed);
    }

    private void Tapped()
    {
        if (!_buttonEnabled)
        {
            return;
        }
        if (buttonsLocked)
        {
            if (_unlockingButtons == null || !_unlockingButtons.Contains(this))
            {
                return;
            }
            ResetLock();
        }
        lastPressedButton = this;
        LangUtils.InvokeEvent(OnButtonPressed);
    }

    private void SetTint(Color colour)
    {
        Renderer view = GetComponent<Renderer>();
        if (view != null)
        {
            view.material.SetColor("_TintColor", colour);
        }
    }

    private void SetBlinkShader(bool blink)
    {
        Renderer view = GetComponent<Renderer>();
        if (view != null)
        {
            view.material.shader = Shader.Find(blink ? "EpicHeroes/UI/UIAnimatedBlink" : "EpicHeroes/UI/Selection");
        }
    }
}
