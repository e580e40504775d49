/// <summary>
/// Buttons of a DialogPopup.
/// </summary>
public enum DialogPopupButton
{
    Left,
    Right,
    Close,
}
