/*
 * Builds buttons from a shared prefab. The size and colour pick a sprite animation named from the
 * size's standard name and the colour name, such as SMALL_GREEN, and the button falls back to
 * small size and SMALL_GREEN when that animation is missing. A press is tinted while held. On
 * release, an enabled button runs a sine-shaped tint flash and raises a plain event and an id
 * event. Blinking swaps the material shader, and the enabled state chooses between blinking, usual
 * and disabled tints.
 */
using System;
using UnityEngine;

/// <summary>
/// Custom button with size, colour, flashing and blinking.
/// </summary>
public class CustomButton : MonoBehaviour
{
    /// <summary>
    /// Padding subtracted from the button size to get the area the title text may fill.
    /// </summary>
    private const int TEXTURE_HORIZONTAL_BORDER = 80;
    private const int TEXTURE_VERTICALE_BORDER = 53;

    public PackedSprite view;
    public SpriteText title;
    public TextScale textScale;

    public string id = string.Empty;

    /// <summary>
    /// Flash length in seconds; also the divisor that maps the remaining time onto half a sine
    /// period.
    /// </summary>
    static float flashTime = 1.15f;
    /// <summary>
    /// Peak tint value added during a flash, reached halfway through.
    /// </summary>
    static float maxSaturation = 0.5f;
    Size _size = Size.small;

    private Colour _colour;
    private bool _buttonEnabled = true;
    private DialogButton _dialogButton;
    /// <summary>
    /// Counts down in Update. Zero at rest and slightly negative after a flash ends.
    /// </summary>
    private float _flashTimeLeft = 0f;

    private bool _blinking;

    /// <summary>
    /// OnButtonPressed occurs when button handling is over.
    /// </summary>
    public event Action OnButtonPressed;

    /// <summary>
    /// Occurs on button with id handling
    /// </summary>
    public event Action<string> OnIdButtonPressed;

    /// <summary>
    /// Looked up on each access rather than cached.
    /// </summary>
    public UIButton uiButton
    {
        get
        {
            return GetComponent<UIButton>();
        }
    }

    public ButtonProcessor button
    {
        get
        {
            return GetComponent<ButtonProcessor>();
        }
    }

    public enum Colour
    {
        UNDEFINED,
        RED,
        BLACK,
        SEA,
        GREEN,
        GREY,
        CYAN,
    }

    /// <summary>
    /// Preset button dimensions. Equality in the size setter compares only the standard name.
    /// </summary>
    public struct Size
    {
        private enum StdSize
        {
            UNDEFINED,
            SMALL,
            WIDE,
            LARGE,
            SPECIAL,
        }

        StdSize _stdSize;
        float _width;
        float _height;

        /// <summary>
        /// Returns the enum name, such as SMALL or WIDE, which becomes the prefix of the animation
        /// name.
        /// </summary>
        public string GetStdSize()
        {
            return _stdSize.ToString();
        }

        public float width
        {
            get
            {
                return _width;
            }
        }

        public float height
        {
            get
            {
                return _height;
            }
        }

        /// <summary>
        /// 246 by 113.
        /// </summary>
        public static Size small
        {
            get
            {
                return new Size(246f, 113f, StdSize.SMALL);
            }
        }

        /// <summary>
        /// 378 by 113.
        /// </summary>
        public static Size wide
        {
            get
            {
                return new Size(378f, 113f, StdSize.WIDE);
            }
        }

        /// <summary>
        /// 363 by 192.
        /// </summary>
        public static Size large
        {
            get
            {
                return new Size(363f, 192f, StdSize.LARGE);
            }
        }

        /// <summary>
        /// 312 by 123.
        /// </summary>
        public static Size special
        {
            get
            {
                return new Size(312f, 123f, StdSize.SPECIAL);
            }
        }

        private Size(float width, float height, StdSize stdSize)
        {
            _width = width;
            _height = height;
            _stdSize = stdSize;
        }
    }

    public static CustomButton CreateButton(Size size, Colour colour, string localizedTitle, string id, Transform parent)
    {
        // Parenting comes first, then the local position is zeroed, so the button sits at the
        // parent's origin.
        CustomButton button = CreateButton(size, colour, localizedTitle, id);
        button.transform.parent = parent;
        button.transform.localPosition = Vector3.zero;
        return button;
    }

    public static CustomButton CreateButton(Size size, Colour colour, string localizedTitle, string id)
    {
        return CreateButton(size, colour, localizedTitle, id, false);
    }

    /// <summary>
    /// The title is set before UpdateView. UpdateView sets the text limits for this size and scales
    /// the text again.
    /// </summary>
    public static CustomButton CreateButton(Size size, Colour colour, string localizedTitle, string id, bool blinking)
    {
        GameObject buttonPrefab = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "CustomButton");
        CustomButton button = buttonPrefab.GetComponent<CustomButton>();
        button._size = size;
        button._colour = colour;
        button.SetText(localizedTitle);
        button.id = id;
        button.UpdateView();

        // Set after UpdateView. At this point no flash runs and the button is enabled, so true
        // starts blinking and false sets the plain shader.
        button.blinking = blinking;

        return button;
    }

    public void SetText(string localizedText)
    {
        title.Text = localizedText;
        textScale.Scale();
    }

    public Size size
    {
        get
        {
            return _size;
        }
        set
        {
            // The view is rebuilt only when the standard size name differs, so a size with the
            // same name but other dimensions is ignored.
            if (_size.GetStdSize() != value.GetStdSize())
            {
                _size = value;
                UpdateView();
            }
        }
    }

    public Colour colour
    {
        get
        {
            return _colour;
        }
        set
        {
            // The view is rebuilt only on an actual colour change.
            if (_colour != value)
            {
                _colour = value;
                UpdateView();
            }
        }
    }

    void UpdateView()
    {
        uiButton.width = _size.width;
        uiButton.height = _size.height;
        view.width = _size.width;
        view.height = _size.height;

        // Example for small: the text may fill 246 - 80 = 166 wide and 113 - 53 = 60 high.
        textScale.maxWidth = _size.width - TEXTURE_HORIZONTAL_BORDER;
        textScale.maxHeight = _size.height - TEXTURE_VERTICALE_BORDER;
        textScale.Scale();

        string anim = _size.GetStdSize() + "_" + _colour.ToString();

        // A size and colour pair without a matching animation falls back to small dimensions and
        // the SMALL_GREEN animation.
        if (view.GetAnim(anim) != null)
        {
            view.PlayAnim(anim);
        }
        else
        {
            uiButton.width = Size.small.width;
            uiButton.height = Size.small.height;
            view.width = Size.small.width;
            view.height = Size.small.height;
            view.PlayAnim("SMALL_GREEN");
        }
    }

    void Awake()
    {
        ButtonProcessor buttonProcessor = GetComponent<ButtonProcessor>();
        buttonProcessor.OnButtonPressed += HandleButtonPressed;
        // The processor's own press highlighting is turned off; this component tints the view in
        // HandlePressDetected instead.
        buttonProcessor.OnPressDetected += new Action<bool>(HandlePressDetected);
        buttonProcessor.pressHighlightingEnabled = false;
    }

    void HandlePressDetected(bool press)
    {
        if (press)
        {
            view.renderer.material.SetColor("_TintColor", ButtonProcessor.highlightingColour);
        }
        else
        {
            view.renderer.material.SetColor("_TintColor", ButtonProcessor.usualColour);
        }
    }

    void HandleButtonPressed()
    {
        // A disabled button ignores the press completely: no flash and no events.
        if (_buttonEnabled)
        {
            Flash();

            // The plain event fires before the id event.
            LangUtils.InvokeEvent(OnButtonPressed);

            // extra step for pretty code: event with button ID
            LangUtils.InvokeEvent<string>(OnIdButtonPressed, id);
        }
    }

    /// <summary>
    /// Copies the current id. A later change to id does not reach the DialogButton.
    /// </summary>
    public DialogButton AddDialogButton()
    {
        _dialogButton = gameObject.AddComponent<DialogButton>();
        _dialogButton.buttonID = id;
        return _dialogButton;
    }

    void Flash()
    {
        _flashTimeLeft = flashTime;
        // Flashing stops any blinking. When the flash ends, Update restarts blinking if the button
        // is still enabled.
        StopBlinking();
    }

    void Update()
    {
        if (_flashTimeLeft > 0)
        {
            _flashTimeLeft -= Time.deltaTime;

            // Example: at the start sin(pi) is 0. At 0.575 s left, sin(pi/2) gives 0.5. Near the
            // end the value returns to 0. Alpha stays 0.
            float amount = Mathf.Sin(_flashTimeLeft / flashTime * Mathf.PI) * maxSaturation;

            Color colour = new Color(amount, amount, amount, 0f);
            view.renderer.material.SetColor("_TintColor", colour);

            // On the frame the countdown passes zero, the resting tint is restored from the
            // current enabled and blinking state.
            if (_flashTimeLeft < 0)
            {
                if (buttonEnebled)
                {
                    if (blinking)
                    {
                        StartBlinking();
                    }
                    else
                    {
                        view.renderer.material.SetColor("_TintColor", ButtonProcessor.usualColour);
                    }
                }
                else
                {
                    view.renderer.material.SetColor("_TintColor", ButtonProcessor.disablingColour);
                }
            }
        }
    }

    public bool blinking {
        get {
            return _blinking;
        }
        set {
            _blinking = value;

            // Blinking starts only when no flash is running and the button is enabled.
            // _flashTimeLeft <= 0 holds at rest (0) and after a flash ends (negative); a running
            // flash restarts the blink itself when it ends.
            if (_blinking && _flashTimeLeft <= 0 && buttonEnebled)
                StartBlinking ();
            else
                StopBlinking ();
        }
    }

    void StartBlinking()
    {
        Material material = view.renderer.material;
        // Blinking is a shader swap on the renderer's material, tuned by the float parameters
        // below.
        material.shader = Shader.Find ("EpicHeroes/UI/UIAnimatedBlink");

        material.SetFloat ("_Multiplier", 0.30f);
        material.SetFloat ("_TimeDelayX", 0.30f);
        material.SetFloat ("_TimeDelayY", 0.30f);
        material.SetFloat ("_TimeShift", 2.0f);
        material.SetFloat ("_Duration", 3.5f);
        material.SetFloat ("_BlinkDuration", 0.35f);

        view.renderer.material = material;
    }

    void StopBlinking()
    {
        Material material = view.renderer.material;
        // Stopping blinking swaps back to the selection shader. Tint values are set separately by
        // the callers.
        material.shader = Shader.Find ("EpicHeroes/UI/Selection");
        view.renderer.material = material;
    }

    public bool buttonEnebled
    {
        get
        {
            return _buttonEnabled;
        }
        set
        {
            // Acts only on a real change. Enabling restores blinking or the usual tint and text
            // colour. Disabling stops blinking and applies the disabling tint and text colour.
            if (value != _buttonEnabled)
            {
                _buttonEnabled = value;
                if (value)
                {
                    if (blinking)
                        StartBlinking ();
                    else
                    {
                        view.renderer.material.SetColor ("_TintColor", ButtonProcessor.usualColour);
                        if (title != null)
                            title.Color = ButtonProcessor.textUsualColour;
                    }
                }
                else
                {
                    if (blinking)
                        StopBlinking ();

                    view.renderer.material.SetColor("_TintColor", ButtonProcessor.disablingColour);
                    if (title != null)
                        title.Color = ButtonProcessor.textDisableColour;
                }
            }
        }
    }

    public void SetEnabled()
    {
        buttonEnebled = true;
    }

    public void SetDisabled()
    {
        buttonEnebled = false;
    }

    public void SetUILockUntilClick()
    {
        // Delegates to the ButtonProcessor on the same object.
        GetComponent<ButtonProcessor>().SetUILockUntilClick();
    }
}
