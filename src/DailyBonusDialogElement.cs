/*
 * Shows one day's cell in the daily bonus grid: a title with a shadow copy, an optional extra
 * label with its shadow, and a received state. The received state toggles a shadow and a mark and
 * recolours sprites. Both text setters write the same string to a label and to its shadow.
 */
using UnityEngine;

public class DailyBonusDialogElement : MonoBehaviour
{
    public SpriteText Title;
    public SpriteText TitleShadow;
    public SlicedSprite TitleShade;

    public GameObject Shadow;
    public GameObject Mark;

    public SpriteText additionalText;
    public SpriteText additionalTextShadow;

    public GameObject[] ColorElements;
    public Color EnabledColor = Color.white;
    public Color DisabledColor = new Color(.5f, .5f, .5f);

    public void SetTitle(string title)
    {
        Title.Text = title;
        Title.GetComponent<TextScale>().Scale();

        TitleShadow.Text = title;
        TitleShadow.GetComponent<TextScale>().Scale();
    }

    /// <summary>
    /// Received shows Mark, hides Shadow and paints with EnabledColor, which is white by default.
    /// Not received does the reverse and uses DisabledColor, which is mid grey by default.
    /// </summary>
    public void SetRewardReceived(bool received)
    {
        UnityUtils.SetVisible(Shadow, !received);
        UnityUtils.SetVisible(Mark, received);

        Color color = received ? EnabledColor : DisabledColor;

        // Each entry in ColorElements is searched down its hierarchy for both sprite kinds, so
        // nested sprites are recoloured too. GetComponentsInChildren called without arguments
        // skips inactive children.
        foreach (GameObject gameObject in ColorElements)
        {
            Component[] components = gameObject.GetComponentsInChildren<PackedSprite>();

            foreach (PackedSprite packedSprite in components)
            {
                packedSprite.SetColor(color);
            }

            components = gameObject.GetComponentsInChildren<PackableSprite>();
            foreach (PackableSprite packableSprite in components)
            {
                packableSprite.Color = color;
            }
        }
    }

    public void SetAdditionalText(string localizedText)
    {
        // Either label may be unset. With no main label nothing is written, and the shadow is
        // updated only when the main label exists.
        if (additionalText != null)
        {
            additionalText.Text = localizedText;

            if (additionalTextShadow != null)
                additionalTextShadow.Text = localizedText;
        }
    }
}
