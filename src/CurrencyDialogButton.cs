/*
 * Drives a button that shows a price and a success chance. SetPrice and SetProbability write
 * numbers into two text fields. Enable switches the whole button between an active and a greyed
 * look and moves a separate blocker object. Awake caches the UIButton on the same object, so
 * Enable relies on Awake having run first.
 */
using UnityEngine;

[RequireComponent(typeof(DialogButton))]
public class CurrencyDialogButton : MonoBehaviour
{
	public UIButton blocker;
	public PackedSprite currencySprite;
	public SpriteText buttonText;
	public SpriteText priceText;
    public UIButton thisButon; 
    public TextScale buttonTextScale;

    

	void Awake()
	{
		thisButon = this.GetComponent<UIButton>();
	}

    // colors for button
    private static Color disabledColour = new Color(-0.2f, -0.2f, -0.2f, 0.0f);
    /// <summary>
    /// Tints are shared static values. The disabled tint sits 0.2 below the enabled one on each RGB
    /// channel.
    /// </summary>
    private static Color enabledColour = new Color(0.0f, 0.0f, 0.0f, 0.0f);

    // colors for sprites
    private static Color enableTextColour = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    private static Color disableTextColour = new Color(0.6f, 0.6f, 0.6f, 1.0f);

	public void SetPrice(int price)
	{
		priceText.Text = price.ToString();
	}

	public void SetProbability(int percents)
	{
		// For 75 the text becomes "75" followed by the localized "% Success" string.
		// TextScale.Scale is called after the text is set, so it works on the new string.
		buttonText.Text = percents.ToString() + Zenmetor.Localization.Strings.GetString("% Success");
        buttonTextScale.Scale();
	}

	public void Enable(bool enable)
	{
        // Both branches change the same four things: the button material tint, the currency sprite
        // tint, the two text colours and the blocker's local position. The blocker's x and y are
        // reset to 0, with z set to 1 when enabled and -1 when disabled.
        if (enable)
        {
            // enabled button color
            thisButon.renderer.material.SetColor("_TintColor", enabledColour);
            currencySprite.renderer.material.SetColor("_TintColor", enabledColour);
            // set colour sprite text
            buttonText.Color = enableTextColour;
            priceText.Color = enableTextColour;
            // set actions button
            blocker.transform.localPosition = new Vector3(0, 0, 1);
        }
        else
        {
            // disabled color
            thisButon.renderer.material.SetColor("_TintColor", disabledColour);
            currencySprite.renderer.material.SetColor("_TintColor", disabledColour);
            // disable sprite text
            buttonText.Color = disableTextColour;
            priceText.Color = disableTextColour;
            // disbale buttons action
            blocker.transform.localPosition = new Vector3(0, 0, -1);
        }
	}
}
