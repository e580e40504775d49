/// <summary>
/// A UIFloating element that adds no members of its own.
/// </summary>
public class ScreenText : UIFloating {
}
