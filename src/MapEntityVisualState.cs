/// <summary>
/// Highlight of a map entity, from inactive to the strongest attraction.
/// </summary>
public enum MapEntityVisualState
{
    UnActive,
    Common,
    SemiAttractive,
    Attractive,
    DoubleAttractive,
    Highlighted
}
