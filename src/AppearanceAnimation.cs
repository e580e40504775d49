/// <summary>
/// How a map object shows up: at once, or with the appear animation.
/// </summary>
public enum AppearanceAnimation
{
    None,
    Attractive
}
