/// <summary>
/// A short touch that lifted where it started.
/// </summary>
public class TouchTap : AppInput
{
}
