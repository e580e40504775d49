/*
 * Holds stun-type settings in which NaN, -1 and Type.UNDEF mean unset. The copy constructor takes
 * only the set values from another profile, so unset fields keep their markers.
 */
using UnityEngine;

public class ActorStunProfile
{
    public enum Type
    {
        STUN,
        FEAR,
        RESURRECT,
        SPAWN,
        KNOCKUP,
        SLEEP,
        UNDEF
    }

    /// <summary>
    /// Values of withEffect; -1 leaves it unset.
    /// </summary>
    public static class OnOff
    {
        public const int OFF = 0;
    }

    public ActorAnimationProfile animProfile;
    public ActorTimeEffect effect;
    public float rate           = float.NaN;
	public Type type			= Type.UNDEF;
	public int withEffect	    = -1;
    public float param = float.NaN;


    public ActorStunProfile(ActorStunProfile other)
	{
        LangUtils.Override<ActorTimeEffect>(ref effect, other.effect);

        // animProfile is still null at this point, so the nested profile is built from a null base
        // plus the animation profile of other.
        if (other.animProfile != null)
            animProfile = new ActorAnimationProfile(animProfile, other.animProfile);

        if (!float.IsNaN(other.rate))
            rate = other.rate;

        if (other.type != Type.UNDEF)
			type = other.type;

        if (other.withEffect != -1)
            withEffect = other.withEffect;

        if (!float.IsNaN(other.param))
            param = other.param;
	}

    public ActorStunProfile()
    {
    }

    /// <summary>
    /// Returns param, and the setter ignores its value, so writing height leaves param unchanged.
    /// </summary>
    public float height 
    { 
        get { return param; }
        set { /* Nothing to do here */ }
    }

}
