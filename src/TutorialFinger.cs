/*
 * Drives a tutorial pointer sprite that lives under the UI camera. Callers place it, or give it a
 * destination, either in UI coordinates or as a 3D world point; a 3D point is projected through
 * camera3d's viewport into cameraUI's space. Each Update glides the sprite toward the destination
 * at moveSpeed and snaps it there once it is within 10 units, then raises DestinationReached and
 * starts a short tint flash on the sprite's material. Timing uses real time, so Time.timeScale
 * does not slow it, and onPause freezes both motion and flash. cameraUI must be assigned after
 * Awake, because its setter uses the cached transform.
 */
using System;
using UnityEngine;

[RequireComponent( typeof( PackedSprite ) )]
public class TutorialFinger : MonoBehaviour {
    public static Color usualColour = new Color( 0f, 0f, 0f, 0f );
    public static Color highlightingColour = new Color( 0.2f, 0.2f, 0.2f, 0f );
    private static float flashTime = 0.3f;
    private static float maxSaturation = 1f;

    [HideInInspector]
    public float zShift;

    public static float moveSpeed = 750f; // pixels per second

    public GameObject circleTransform;

    [HideInInspector]
    public Camera camera3d;

    //properties
    private Camera _uiCamera;
    private Transform _transform;
    private float _flashTimeLeft;

    //move to destination
    private Vector3? _destination;

    //fading the material
    private Material _material;
    private float _flashTimeLast;

    [HideInInspector]
    public bool onPause;

    //events
    public event Action DestinationReached;

    public Camera cameraUI {
        get { return _uiCamera; }

        set {
            if ( value == null ) {
            }

            _uiCamera = value;
            // Parenting to the UI camera and zeroing the local position makes every later position
            // here relative to that camera.
            _transform.parent = _uiCamera.transform;
            _transform.localPosition = Vector3.zero;
        }
    }

    public void Set3dDestination( Vector3 destination3d ) {
        _destination = MainToUICamera( destination3d );
    }

    public void SetUIDestination( Vector3 destinationUI ) {
        // Every placement forces depth to 100 + zShift, so the finger keeps a fixed distance in
        // front of the UI camera.
        destinationUI.z = 100f + zShift;
        _destination = destinationUI;
    }

    public void Set3dPosition( Vector3 position3d ) {
        _transform.localPosition = MainToUICamera( position3d );
    }

    public void SetUIPosition( Vector3 uiPosition ) {
        uiPosition.z = 100f + zShift;
        _transform.localPosition = uiPosition;
    }

    private bool _showTouch = true;

    /// <summary>
    /// Restarts the flash window and resets the frame clock, so the first flash step measures time
    /// from this call.
    /// </summary>
    public void Flash() {
        _flashTimeLeft = flashTime;
        _flashTimeLast = Time.realtimeSinceStartup;
    }

    public bool showTouch {
        get { return _showTouch; }
        set {
            // Visibility is only touched when the value actually changes.
            if ( _showTouch != value ) {
                _showTouch = value;

                if ( _showTouch ) {
                    UnityUtils.SetVisible( circleTransform, true );
                }
                else {
                    UnityUtils.SetVisible( circleTransform, false );
                }
            }
        }
    }

    private void Awake() {
        _transform = transform;
        _material = GetComponent<PackedSprite>().renderer.material;
    }

    private void Start() {
        if ( _uiCamera == null ) {
        }
    }

    private void Update() {
        if ( onPause ) {
            return;
        }

        float timeNow = Time.realtimeSinceStartup;
        // Measured every frame, even with no flash running, so timeDelta stays a one-frame
        // interval.
        float timeDelta = timeNow - _flashTimeLast;
        _flashTimeLast = timeNow;

        if ( _destination.HasValue == true ) {
            Vector3 offset = _destination.Value - _transform.localPosition;
            // Example: at 750 units per second and a 0.02 s frame the step is 15 units; depth is
            // then zeroed so only x and y move.
            Vector3 moveDelta = offset.normalized * moveSpeed * timeDelta;

            moveDelta.z = 0;

            float distanceToDestination = 
                ( _transform.localPosition - _destination.Value ).magnitude;

            // Clamps the step so the finger cannot overshoot: 8 units away, a 15-unit step shrinks
            // to 8.
            if ( moveDelta.magnitude > distanceToDestination ) {
                moveDelta = moveDelta.normalized * distanceToDestination;
            }

            _transform.localPosition += moveDelta;

            // Uses the distance from before this frame's step, so the snap, event and flash fire
            // on the first frame that starts within 10 units.
            if ( distanceToDestination < 10f ) {
                _transform.localPosition = _destination.Value;
                _destination = null;

                LangUtils.InvokeEvent( DestinationReached );
                Flash();
            }
        }

        if ( _flashTimeLeft > 0 ) {
            _flashTimeLeft -= timeDelta;
            // The cosine argument runs from -1 (ratio 1) through 0 to 1 (ratio 0), so the grey
            // tint goes from about 0.54, up to 1 at mid-flash, then back to about 0.54.
            float colorComponent = Mathf.Cos( -2 * ( _flashTimeLeft / flashTime ) + 1 ) * maxSaturation;

            Color highlightingColour = new Color( colorComponent, colorComponent, colorComponent, 0f );
            _material.SetColor( "_TintColor", highlightingColour );
            // Once the window has run out, the tint is cleared to transparent black.
            if ( _flashTimeLeft < 0 ) {
                _material.SetColor( "_TintColor", new Color( 0f, 0f, 0f, 0f ) );
            }
        }
    }

    private Vector3 MainToUICamera( Vector3 vector ) {
        Vector3 view = camera3d.WorldToViewportPoint( vector );

        // A point behind the 3D camera has negative viewport depth; negating the whole vector
        // gives a positive depth before the UI camera projects it.
        if ( view.z < 0f ) {
            view = -view;
        }

        Vector3 worldPoint = cameraUI.ViewportToWorldPoint( view );

        worldPoint.z = 100f + zShift;
        return worldPoint;
    }
}
