/*
 * Toggles the active state of the app's UI camera object on a tap; other pointer events are
 * ignored.
 */
using UnityEngine;

public class UICameraCheatButton : UIButtonController {
    protected override void OnButtonPressed( ref POINTER_INFO ptr ) {
        if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP ) {
            GameObject uiCamera = App.Instance().uiCamera.gameObject;
            uiCamera.active = !uiCamera.active;
        }
    }
}
