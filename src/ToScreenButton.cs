/*
 * A tab-style button made of an active and a passive ButtonProcessor that swap depth. Both forward
 * presses to ButtonPressed, which raises OnNamedButtonPressed with data only while isActive is
 * true. buttonEnabled passes enablement to both sub-buttons and greys the text. SetCounter shows
 * or hides a number badge, and the sale badge shows a shop item's sale.
 */
using UnityEngine;

public class ToScreenButton : MonoBehaviour 
{
    public ButtonProcessor activeButton;
    public SpriteText text;
    public TextScale textScale;
    public ButtonProcessor passiveButton;
	public GameObject counter;
	public SpriteText counterLabel;
    public SaleBadge saleBadge;

    public static Color activeColour = new Color(0.807843137254902f, 0.6745098039215687f, 0.4f);
    public static Color passiveColour = Color.white;
    public static Color textDisableColour = new Color(0.3f, 0.3f, 0.3f, 1);

    public string data = string.Empty;
    
    public Vector2 size
    {
        get { return new Vector2(activeButton.uiButton.width, activeButton.uiButton.height); }
    }

    private bool _isActive = false;
    public bool isActive
    {
        get { return _isActive; }
        set
        {
            // Repeating the current value returns early without touching positions or colour.
            if (_isActive == value) return;

            _isActive = value;

            if (value)
            {
                // The active state puts activeButton at z 0 and pushes passiveButton back to z 1;
                // the inactive state does the reverse.
                activeButton.transform.localPosition = Vector3.zero;
                passiveButton.transform.localPosition = new Vector3(0, 0, 1);
                text.Color = activeColour;
            }
            else
            {
                activeButton.transform.localPosition = new Vector3(0, 0, 1);
                passiveButton.transform.localPosition = Vector3.zero;
                text.Color = passiveColour;
            }
        }
    }

    private bool _buttonEnabled = true;
    public bool buttonEnabled
    {
        get { return _buttonEnabled; }
        set
        {
            _buttonEnabled = value;
            activeButton.buttonEnebled = value;
            passiveButton.buttonEnebled = value;

            // Re-enabling restores the colour that matches isActive, while disabling always uses
            // textDisableColour.
            if (value)
            {
                if (isActive) text.Color = activeColour; 
                else text.Color = passiveColour;
            }
            else
            {
                text.Color = textDisableColour;
            }
        }
    }

    public event System.Action<string> OnNamedButtonPressed;

    //------------------------------------------------------------
    public void SetText(string localizedText)
    {
        text.Text = localizedText;
        textScale.Scale();
    }
	
	public void SetCounter(int number)
	{
		// Zero and negative numbers hide the counter. For example, 3 shows it with the label "3".
		if(number <= 0)
		{
			counter.SetActiveRecursively(false);
		}
		else
		{
			counter.SetActiveRecursively(true);
			counterLabel.Text = number.ToString();
		}
	}

    public void SetSaleContent(ShopConfigItem shopItem)
    {
       saleBadge.SetContent(shopItem);
    }

    private void Awake()
    {
        activeButton.OnButtonPressed += ButtonPressed;
        passiveButton.OnButtonPressed += ButtonPressed;

        // _isActive starts false, so this assignment gets past the equality guard and applies the
        // active layout and colour.
        isActive = true;
		SetCounter(0);
        // The sale badge is cleared with null until SetSaleContent supplies an item.
        saleBadge.SetContent(null);
    }

    private void ButtonPressed()
    {
        if (isActive)
        {
            LangUtils.InvokeEvent<string>(OnNamedButtonPressed, data);
        }
    }

    private void OnDestroy()
    {
        // Clearing the event drops all subscribers, so they are not kept referenced after
        // destruction.
        OnNamedButtonPressed = null;
    }
}
