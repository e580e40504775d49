/// <summary>
/// A pinch of two fingers: Delta is how much the distance between them changed since the last
/// update, in screen pixels.
/// </summary>
public class TouchZoom : AppInput
{
	public float Delta { get; set; }
}
