// Stands in for the UI toolkit's tween class (EZAnimation); the game names only its easing type and none
// of its values.
public class EZAnimation
{
	public enum EASING_TYPE
	{
	}
}
