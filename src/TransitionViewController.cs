/*
 * Transition view component that adds nothing to AnimatedDummiesChain and also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TransitionViewController : AnimatedDummiesChain
{
}
