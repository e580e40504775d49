/*
 * Holds a per-character list of running animation binds, each pairing a clip name with a logic
 * speed and an animation speed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterConfiguration : MonoBehaviour
{
    public List<RunningAnimationBind> RunningAnimationsBinds = new List<RunningAnimationBind>();

    [Serializable]
    public class RunningAnimationBind
    {
        public string clipName;
        public float logicSpeed;
        public float animationSpeed;
    }
}
