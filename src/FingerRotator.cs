/*
 * Turns horizontal finger drags inside a screen rectangle into a spin of a transform around the
 * world up axis, and the spin slows to a stop after the finger lifts. Attach stores the area and
 * the anchor, records the starting rotation, and subscribes to the per-frame update and to app
 * input. A TouchMove whose position lies in the area gets Handle_FingerRotation hooked to its
 * updates, and that handler sets inertionForce from the drag. Handle_Update eases that force
 * toward zero and applies it each frame. Dettach unsubscribes and sets the disabled flag.
 */
using UnityEngine;

public class FingerRotator
{
    private Rect                inputArea;
	private Transform           rotationAnchor;
    private float               inertionForce;
    private bool                disabled;
    private Quaternion          originRotation;

    public void Attach(App app, Rect inputAreaEZed, Transform rotationAnchor, Camera spectator)
    {        
        this.inputArea                      = inputAreaEZed;
        this.rotationAnchor                 = rotationAnchor;
        // ResetRotation returns to the rotation captured here, so Attach must run before
        // ResetRotation.
        this.originRotation                 = rotationAnchor.rotation;
        app.unityApplication.OnUpdate       += Handle_Update;
        app.inputAdapter.OnAppInput         += Handle_AppInput;
        disabled                            = false;
    }

    public void Dettach(App app)
    {
        app.inputAdapter.OnAppInput         -= Handle_AppInput;
        if (UnityApplication.IsInitialized())
        {
            UnityApplication.Instance().OnUpdate -= Handle_Update;
        }
        disabled                            = true;
    }

    private void Handle_Update()
    {
        if (inertionForce > 0)
        {
            // The force decays by 5 per second, and the clamp keeps it from crossing zero. For
            // example, a force of 3 with a 0.1 s frame drops to 2.5, and a force of 0.2 lands on 0
            // rather than -0.3.
            inertionForce = Mathf.Clamp(inertionForce - Time.deltaTime * 5, 0, float.PositiveInfinity);
        }
        else if (inertionForce < 0)
        {
            inertionForce = Mathf.Clamp(inertionForce + Time.deltaTime * 5, float.NegativeInfinity, 0);
        }
        // The angle applied per frame is force × deltaTime × 3, so the capped force of 3 turns the
        // anchor by 9 per second.
        rotationAnchor.RotateAround(Vector3.up, inertionForce * Time.deltaTime * 3);
    }

    private void Handle_AppInput(AppInput evt)
    {
        if (!disabled && (evt is TouchMove))
        {
            var touchPosition = (evt as TouchMove).Position;
            // The rect is compared directly with the touch position, so both must be in the same
            // space. Hero3DView passes a rect in screen pixels.
            if (inputArea.Contains(touchPosition))
            {
                (evt as TouchMove).OnUpdate += Handle_FingerRotation;
            }
        }
    }

    private void Handle_FingerRotation(AppInput evt)
    {
        if (!disabled)
        {

            var dragDelta   = (evt as TouchMove).Delta;
            // Each drag update replaces the force rather than adding to it. A positive x delta
            // gives a negative force.
            inertionForce   = -dragDelta.x;
            if (inertionForce>0)
            {
                // The force is capped to [-3, 3]. For example, a delta.x of -10 gives a force of
                // 10, which is cut to 3.
                inertionForce = Mathf.Min(3, inertionForce);
            }
            else
            {
                inertionForce = Mathf.Max(-3, inertionForce);
            }
        }
    }

    public void ResetRotation()
    {
        rotationAnchor.rotation = originRotation;
    }
}
