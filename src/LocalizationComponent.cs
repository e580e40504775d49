using UnityEngine;

/// <summary>
/// Holds the localized string of the label beside it and writes it into the label.
/// </summary>
[RequireComponent(typeof(SpriteText))]
public class LocalizationComponent : MonoBehaviour
{
    private string _string = string.Empty;

    /// <summary>
    /// Sets the localized string and shows it.
    /// </summary>
    public void SetString(string localizedString)
    {
        _string = localizedString;
        UpdateText();
    }

    /// <summary>
    /// Writes the string into the label again.
    /// </summary>
    public void UpdateText()
    {
        GetComponent<SpriteText>().Text = _string;
    }
}
