using System;
using UnityEngine;

/// <summary>
/// One flash of an object's tint: from Start, the "_TintColor" of its material rises from none
/// to half white and falls back over the flash time, in real time (dialogs flash while the game's
/// time stands still); the owner calls Update every frame, and OnFinish is raised when the flash
/// is over.
/// </summary>
public class TintColorFlash
{
    private const float FLASH_TIME = 1.15f;
    private const float MAX_SATURATION = 0.5f;

    public Action OnFinish;

    private Renderer _renderer;
    private float _startTime;
    private bool _flashing;

    public void Start(App app, GameObject target)
    {
        _renderer = target.GetComponent<Renderer>();
        _startTime = Time.realtimeSinceStartup;
        _flashing = true;
    }

    public void Update()
    {
        if (!_flashing)
        {
            return;
        }
        float timeLeft = FLASH_TIME - (Time.realtimeSinceStartup - _startTime);
        float amount = timeLeft > 0f ? Mathf.Sin(timeLeft / FLASH_TIME * Mathf.PI) * MAX_SATURATION : 0f;
        if (_renderer != null)
        {
            _renderer.material.SetColor("_TintColor", new Color(amount, amount, amount, 0f));
        }
        if (timeLeft <= 0f)
        {
            _flashing = false;
            LangUtils.InvokeEvent(OnFinish);
        }
    }
}
