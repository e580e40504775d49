using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scene object whose animation moves named dummies (e.g. "Camera"). Play runs the part of the
/// clip between two normalized times and hands the named dummies to their handlers on every frame,
/// then calls onFinish.
/// </summary>
public class AnimatedDummies : MonoBehaviour
{
    private Coroutine _playing;

    public void Play(float from, float to, Dictionary<string, Action<Transform>> dummies, Action onFinish)
    {
        Play(from, to, dummies, onFinish, null);
    }

    /// <summary>
    /// clipName picks a clip other than the default one (e.g. "intro").
    /// </summary>
    public void Play(float from, float to, Dictionary<string, Action<Transform>> dummies, Action onFinish, string clipName)
    {
        StopPlaying();
        _playing = StartCoroutine(Playing(from, to, dummies, onFinish, clipName));
    }

    public void StopPlaying()
    {
        if (_playing != null)
            StopCoroutine(_playing);
        _playing = null;
    }

    /// <summary>
    /// Where the named dummy is at the normalized time of the clip; false when the object has no
    /// such dummy.
    /// </summary>
    public bool Sample(string dummy, float time, out Vector3 position, out Quaternion rotation)
    {
        SampleAt(GetState(null), time);

        Transform t = UnityUtils.FindTransform(transform, dummy, true);
        position = t != null ? t.position : Vector3.zero;
        rotation = t != null ? t.rotation : Quaternion.identity;
        return t != null;
    }

    private IEnumerator Playing(float from, float to, Dictionary<string, Action<Transform>> dummies, Action onFinish, string clipName)
    {
        AnimationState state = GetState(clipName);
        float duration = state != null ? state.length * (to - from) : 0f;

        for (float passed = 0f; ; passed += Time.deltaTime)
        {
            float part = duration > 0f ? Mathf.Clamp01(passed / duration) : 1f;
            SampleAt(state, Mathf.Lerp(from, to, part));

            foreach (var dummy in dummies)
            {
                Transform t = UnityUtils.FindTransform(transform, dummy.Key, true);
                if (t != null)
                    dummy.Value(t);
            }

            if (part >= 1f)
                break;

            yield return null;
        }

        _playing = null;
        if (onFinish != null)
            onFinish();
    }

    private AnimationState GetState(string clipName)
    {
        Animation anim = GetComponent<Animation>();
        if (anim == null)
            return null;

        if (!string.IsNullOrEmpty(clipName))
            return anim[clipName];

        return anim.clip != null ? anim[anim.clip.name] : null;
    }

    /// <summary>
    /// Poses the dummies as the clip has them at the normalized time.
    /// </summary>
    private void SampleAt(AnimationState state, float normalizedTime)
    {
        if (state == null)
            return;

        Animation anim = GetComponent<Animation>();
        state.enabled = true;
        state.weight = 1f;
        state.normalizedTime = normalizedTime;
        anim.Sample();
        state.enabled = false;
    }
}
