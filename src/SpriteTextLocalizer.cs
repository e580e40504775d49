using UnityEngine;

using Zenmetor.Localization;

[RequireComponent(typeof(SpriteText))]
public class SpriteTextLocalizer : MonoBehaviour
{
    void Awake()
    {
        var spriteText = GetComponent<SpriteText>();

        // The text set in the prefab serves as the lookup key for its translation.
        var textToTranslate = spriteText.Text; //Get text that should be translated

        spriteText.Text = Strings.GetString(textToTranslate); //Set Translated string to spriteText component
    }
}
