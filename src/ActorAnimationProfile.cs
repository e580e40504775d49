/// <summary>
/// Names a cast animation and its time. The two-profile constructor takes each value from other
/// unless that value is unset (NaN time, empty name) and origin exists; for example, origin
/// ("attack", 0.5) with other ("", NaN) yields ("attack", 0.5).
/// </summary>
public class ActorAnimationProfile
{
    public string animationName = "idle1";
    public float time;

    public ActorAnimationProfile(ActorAnimationProfile origin, ActorAnimationProfile other)
    {
        time = float.IsNaN(other.time) && origin != null ? origin.time : other.time;
        animationName = (0 >= other.animationName.Length) && origin != null ? origin.animationName : other.animationName;
    }

    public ActorAnimationProfile(string animationName, float time)
    {
        this.time = time;
        this.animationName = animationName;
    }

    public ActorAnimationProfile()
    {
    }
}
