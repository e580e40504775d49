/*
 * A MonoBehaviour whose Start and Update methods have empty bodies.
 */
using UnityEngine;

public class AbilityCastCamera : MonoBehaviour {

    void Start()
    {
    }

    void Update()
    {

    }
}
