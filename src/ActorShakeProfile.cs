/// <summary>
/// Plain pair of shake magnitude and duration, with no unset markers.
/// </summary>
public class ActorShakeProfile
{
	public float magnitude;
	public float duration;
}
