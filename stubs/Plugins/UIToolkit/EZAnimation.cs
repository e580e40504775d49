// Stands in for the UI toolkit's tween class (EZAnimation); the game uses only its easing names.
public class EZAnimation
{
	public enum EASING_TYPE
	{
		Default, Linear, QuadraticIn, QuadraticOut, QuadraticInOut, BackIn, BackOut, BounceOut, ElasticOut
	}
}
