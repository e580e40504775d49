using System;
using UnityEngine;

/// <summary>
/// Rolls a panel parked beyond a screen edge into view (RollOn) and back out (RollOff): it moves
/// rollDistance towards the screen's middle, or back, in rollTime seconds, then calls the
/// handler given.
/// </summary>
public class UIPanelRoller : MonoBehaviour
{
    /// <summary>
    /// Edge of the screen the panel is parked beyond.
    /// </summary>
    public enum Placement
    {
        ScreenTop,
        ScreenBottom,
    }

    public Placement placement = Placement.ScreenTop;
    public float rollDistance;
    public float rollTime;

    private Vector3 _from;
    private Vector3 _to;
    private float _time;
    private bool _rolling;
    private Action _onFinish;

    public void RollOn(Action onFinish)
    {
        Roll(placement == Placement.ScreenTop ? -rollDistance : rollDistance, onFinish);
    }

    public void RollOff(Action onFinish)
    {
        Roll(placement == Placement.ScreenTop ? rollDistance : -rollDistance, onFinish);
    }

    private void Roll(float shift, Action onFinish)
    {
        _from = transform.localPosition;
        _to = _from + new Vector3(0f, shift, 0f);
        _time = 0f;
        _onFinish = onFinish;
        _rolling = true;
    }

    void Update()
    {
        if (!_rolling)
        {
            return;
        }
        _time += Time.deltaTime;
        float part = rollTime > 0f ? Mathf.Clamp01(_time / rollTime) : 1f;
        transform.localPosition = Vector3.Lerp(_from, _to, part);
        if (part >= 1f)
        {
            _rolling = false;
            Action onFinish = _onFinish;
            _onFinish = null;
            LangUtils.InvokeEvent(onFinish);
        }
    }
}
