/*
 * On Awake, destroys every child object except those named UILocker.
 */
using UnityEngine;

public class UICameraInitializer : MonoBehaviour {
    private void Awake() {
        foreach ( Transform child in transform ) {
            if ( child.name != "UILocker" ) {
                Destroy( child.gameObject );
            }
        }
    }
}
