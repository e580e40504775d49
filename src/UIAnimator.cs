/*
 * Slides a UI element between its starting local position (off) and that position shifted by
 * rollDistance inward from its screen edge (on). RollOn and RollOff set a direction and a
 * completion callback. Update then moves a 0–1 factor at 1/rollTime per second and lerps the
 * position, stopping and invoking the callback at either end.
 */
using System;
using UnityEngine;

public class UIAnimator : MonoBehaviour {
    
    public enum Placement {
        ScreenLeft,
        ScreenRight,
        ScreenTop,
        ScreenBottom
    }
    
    private enum RollDirection {
        On = 1,
        Off = -1
    }

    public Placement placement;
    
    public float rollDistance      = 100;
    public float rollTime          = 0.5f;
    
    /// <summary>
    /// 0 means the off position and 1 the on position; the factor starts at 0.
    /// </summary>
    private float rollFactor;
    private bool isRolling;
    private RollDirection rollDirection;
    
    private Vector3 rollOriginPosition;
    private Vector3 rollOffPosition;
    private Vector3 rollOnPosition;
    
    private Action finishHandler;
    

	private void Start() {
        rollOriginPosition = transform.localPosition;
        CaculateTransitionVectors();
	}

    #region public methods
    
    public void RollOn( Action finishHandler ) {
        rollDirection     = RollDirection.On;
        isRolling         = true;
        // A new call replaces any earlier callback, which is then never invoked.
        this.finishHandler = finishHandler;
    }
    
    public void RollOff( Action finishHandler ) {
        rollDirection     = RollDirection.Off;
        isRolling         = true;
        this.finishHandler = finishHandler;
    }

    #endregion
    
    public void Update() {
    	if ( isRolling ) {
            // Example: rollTime 0.5 and a 0.02 s frame move the factor by 0.04, so a full roll
            // takes 25 frames; the clamp is what lets the exact 0 or 1 test below succeed.
            rollFactor = Mathf.Clamp01( rollFactor + Time.deltaTime / rollTime * (int)rollDirection );
            transform.localPosition = Vector3.Lerp( rollOffPosition, rollOnPosition, rollFactor );
            
            // Rolling toward the end the element already sits at finishes on the next Update and
            // still fires the callback.
            if ( rollFactor == 0 || rollFactor == 1 ) {
                isRolling = false;
                LangUtils.InvokeEvent( finishHandler );
            }
        }
    }
    
    public void CaculateTransitionVectors() {
        Vector3 rollVector = Vector3.zero;
        
        switch ( placement ) {
        case Placement.ScreenLeft:
            rollVector = new Vector3( rollDistance, 0 );
            break;
        
        case Placement.ScreenRight:
            rollVector = new Vector3( -rollDistance, 0 );
            break;
        
        case Placement.ScreenTop:
            rollVector = new Vector3( 0, -rollDistance );
            break;
        
        case Placement.ScreenBottom:
            rollVector = new Vector3( 0, rollDistance );
            break;        
        }
        
        // Relies on rollOriginPosition, which is set in Start; if this runs earlier, the origin is
        // still zero.
        rollOffPosition = rollOriginPosition;
        rollOnPosition  = rollOriginPosition + rollVector;
    }
}
