using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scene object whose animation moves named dummies (e.g. "Camera"). Play runs the part of the
/// clip between two normalized times and hands the named dummies to their handlers on every frame,
/// then calls onFinish.
/// </summary>
public class AnimatedDummies : MonoBehaviour
{
    public void Play(float from, float to, Dictionary<string, Action<Transform>> dummies, Action onFinish)
    {
        Play(from, to, dummies, onFinish, null);
    }

    /// <summary>
    /// clipName picks a clip other than the default one (e.g. "intro").
    /// </summary>
    public void Play(float from, float to, Dictionary<string, Action<Transform>> dummies, Action onFinish, string clipName)
    {
        throw new NotImplementedException();
    }

    public void StopPlaying()
    {
        throw new NotImplementedException();
    }
}
