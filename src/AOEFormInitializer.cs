/*
 * Lets a designer fire one area form from the Inspector. Ticking start makes the next Update clear
 * the flag and build a form at this object's position from the radius, angle, type and duration
 * fields. The form faces this object's forward vector after UnityUtils.CutYAxis.
 */
using UnityEngine;

public class AOEFormInitializer : MonoBehaviour
{
    public bool start;

    public float duration = 2.0f;

    public float radius = 5.0f;

    public float angleOrWidth = 30.0f;

    public ActorFormProfile.AOEType aoeType = ActorFormProfile.AOEType.CIRCLE;


    void StartProcess()
	{
        ActorFormProfile profile = new ActorFormProfile();

        profile.angle = angleOrWidth;
        profile.distance = radius;
        profile.aoeType = aoeType;

        var form = AOEFormBase.CreateForm( profile, transform.position, UnityUtils.CutYAxis(transform.forward), duration );

        form.Play();
	}

    void Update()
    {
        if (this.start)
        {
            // The flag is cleared before spawning, so one tick of start creates exactly one form.
            this.start = false;

            StartProcess();
        }
    }
}
