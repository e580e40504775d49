/// <summary>
/// A finger put down; OnRelease when it lifts.
/// </summary>
public class TouchDown : AppInput
{
}
