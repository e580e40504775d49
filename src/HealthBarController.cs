/*
 * Keeps a health bar over a world target. It maps the target's position from the main camera into
 * the UI camera's space and fades the bar out after the value stops changing. _time counts seconds
 * since the last change: the bar is opaque for stayTime, fades linearly over hideTime, and is then
 * invisible. The forcing mode can pin the bar shown or hidden. SetCameras must be called before
 * positioning does anything. LateUpdate then updates the alpha and the position every frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HealthBarController : CachedMonoBehaviour
{
    /// <summary>
    /// Each side's flag decides whether its limit clamps the bar's position. The limits are in UI
    /// camera world units. With bRecalcLimits set, SetScale and SetCameras derive the limits from
    /// the UI camera.
    /// </summary>
    [Serializable]
    public class Constraints
    {
        public bool bStickToTheTop          = true;
        public bool bStickToTheBottom       = true;
        public bool bStickToTheRight;
        public bool bStickToTheLeft;
        public bool bRecalcLimits           = true;

        public float topLimit               = 100f;
        public float rightLimit             = 100f;
        public float bottomLimit;
        public float leftLimit;
    }
    public float stayTime                   = 2f;
    public float hideTime                   = 1f;
    public float notHidingPercent           = 0.99f;
    public Transform target;
    public Vector3 offset;
    public HealthBarController.Constraints constraints;
    public UIProgressBar bar;

    private float _time;
    private float _totalTime;
    private Vector3 _cachedPosition;
    private Transform _transform;
    private List<SpriteRoot> _components = new List<SpriteRoot>();
    private Color _color = Color.white;
    private HealthBar.ForcingMode _forcingMode;
    private float _scaleFactor;
    private float _originalWidth;
    private float _originalHeight;
    private Camera _uiCamera;
    private Camera _mainCamera;

    public HealthBarController()
    {
        this.stayTime           = 2f;
        this.hideTime           = 1f;
        this.notHidingPercent   = 0.99f;
        this._forcingMode       = HealthBar.ForcingMode.DONT_FORCE;
    }

    private void Awake()
    {
        this._transform         = this.transform;
        // The sprites are gathered once in Awake. SetColour tints only these.
        SpriteRoot[] components = GetComponentsInChildren<SpriteRoot>();
        for (int i = 0; i < components.Length; i++)
        {
            SpriteRoot item     = components[i];
            this._components.Add(item);
        }
        
    }

    private void SetColour(Color colour)
    {
        foreach (SpriteRoot current in this._components)
        {
            current.SetColor(colour);
        }
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        this._originalWidth      = this.bar.width;
        this._originalHeight     = this.bar.height;
        this.bar.Value          = 1f;
        // _time starts at the full total (2 + 1 = 3 by default), so the bar begins invisible until
        // a change or a forcing mode resets the timer.
        this._totalTime          = this.stayTime + this.hideTime;
        this._time               = this._totalTime;
        // NaN never equals a real position, so the first UpdatePosition always moves the bar.
        this._cachedPosition     = new Vector3(float.NaN, float.NaN, float.NaN);
    }

    public void SetScale(float scaleFactor)
    {
        this._scaleFactor        = scaleFactor;
        // The bar is scaled from the sizes captured in OnActivate, so calls do not compound. An
        // original width of 100 becomes 150 at a factor of 1.5, then 50 at 0.5.
        this.bar.width           = this._originalWidth * this._scaleFactor;
        this.bar.height          = this._originalHeight * this._scaleFactor;
        if (this.constraints.bRecalcLimits)
        {
            this.RecalcLimits();
        }
    }

    private void RecalcLimits()
    {
        if (this._uiCamera == null || this.bar == null)
        {
            return;
        }
        // The limits keep the bar's centre inside the UI camera's view. For example, a size of 320
        // with a bar height of 20 gives top 310 and bottom -310. An aspect of 1.5 with a bar width
        // of 40 gives right 460 and left -460.
        this.constraints.topLimit       = this._uiCamera.orthographicSize - this.bar.height / 2f;
        this.constraints.bottomLimit    = -this.constraints.topLimit;
        this.constraints.rightLimit     = this._uiCamera.orthographicSize * this._uiCamera.aspect - this.bar.width / 2f;
        this.constraints.leftLimit      = -this.constraints.rightLimit;
    }

    public void SetCameras(Camera main, Camera ui)
    {
        this._mainCamera        = main;
        this._uiCamera          = ui;
        if (this.constraints.bRecalcLimits)
        {
            this.RecalcLimits();
        }
        this.UpdatePosition();
    }

    public void SetValue(float value)
    {
        // The fade timer restarts only when the value actually changes and the bar is not forced
        // hidden. The comparison uses the unclamped value.
        if (value != this.bar.Value && this._forcingMode != HealthBar.ForcingMode.FORCE_HIDE)
        {
            this._time           = 0f;
        }
        this.bar.Value          = Mathf.Clamp01(value);
    }

    public void ForceShow(HealthBar.ForcingMode mode)
    {
        this._forcingMode        = mode;
    }

    protected void Reset()
    {
        this._color.a            = 0f;
        this._time               = this._totalTime;
        this.SetValue(1f);
        this.SetColour(this._color);
    }

    protected void UpdateColor()
    {
        this._time               += Time.deltaTime;
        // The bar stays fully visible while the value is at or below notHidingPercent (unless
        // forced hidden) or while it is forced shown. For example, 0.5 ≤ 0.99 holds the timer at
        // 0, while a value of 1.0 lets the timer run. Because && binds tighter than ||, FORCE_SHOW
        // wins on its own.
        if (this.bar.Value <= this.notHidingPercent && this._forcingMode != HealthBar.ForcingMode.FORCE_HIDE || this._forcingMode == HealthBar.ForcingMode.FORCE_SHOW)
        {
            this._time           = 0f;
        }
        if (this._forcingMode == HealthBar.ForcingMode.FORCE_HIDE)
        {
            this._time           = this._totalTime;
        }
        // With stayTime 2 and hideTime 1: a _time under 2 gives alpha 1, 2.5 gives 1 − 0.5/1 =
        // 0.5, and 3 or more gives 0.
        this._color.a            = this._time >= this._totalTime ? 0:this._time<this.stayTime?1:1f-(this._time - this.stayTime) / this.hideTime;
        this.SetColour(this._color);
    }

    protected virtual Vector3 MainToUICamera(Vector3 vector)
    {
        Vector3 viewportPoint   = this._mainCamera.WorldToViewportPoint(vector);
        // A point behind the main camera has a negative z. Negating the whole viewport point
        // mirrors it so that z is positive before it is mapped to the UI camera.
        if (viewportPoint.z < 0f)
        {
            viewportPoint       = -viewportPoint;
        }
        return this._uiCamera.ViewportToWorldPoint(viewportPoint);
    }

    protected void ConstraintPosition(ref Vector3 pos)
    {
        // Each axis is clamped only on the sides whose flag is set. By default only top and bottom
        // apply.
        pos.y                    = (!this.constraints.bStickToTheTop     || pos.y  <= this.constraints.topLimit)    ? pos.y : this.constraints.topLimit;
        pos.y                    = (!this.constraints.bStickToTheBottom  || pos.y  >= this.constraints.bottomLimit) ? pos.y : this.constraints.bottomLimit;
        pos.x                    = (!this.constraints.bStickToTheLeft    || pos.x  >= this.constraints.leftLimit)   ? pos.x : this.constraints.leftLimit;
        pos.x                    = (!this.constraints.bStickToTheRight   || pos.x  <= this.constraints.rightLimit)  ? pos.x : this.constraints.rightLimit;
    }

    private void UpdatePosition()
    {
        if (this._mainCamera == null || this._uiCamera == null)
        {
            return;
        }
        Vector3 vector           = this.MainToUICamera(this.target.position + this.offset);
        // The cache holds the position before constraints are applied. A change of limits alone
        // therefore takes effect only once the target's mapped position moves.
        if (vector == this._cachedPosition)
        {
            return;
        }
        this._cachedPosition     = vector;
        this.ConstraintPosition(ref vector);
        // The bar is placed 60 units beyond the UI camera along z.
        vector.z                 = this._uiCamera.transform.position.z + 60f;
        this._transform.position = vector;
    }

    private void LateUpdate()
    {
        this.UpdateColor();
        this.UpdatePosition();
    }
}
