using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays curve animations on a UI object: horizontal and vertical scale (a factor of the
/// object's own scale), horizontal and vertical position (an offset from its own position) and
/// the alpha of its sprites and labels; what is not animated is left alone. The clock runs on
/// game time multiplied by timeScale.
/// </summary>
public class UIAnimationCurves : MonoBehaviour
{
    /// <summary>
    /// Speed factor shared by every curve animation (the speed-up tap sets it to 10).
    /// </summary>
    public static float timeScale = 1f;

    public bool AnimateScaleX;
    public bool AnimateScaleY;
    public bool AnimatePositionX;
    public bool AnimatePositionY;
    public bool AnimateColorA;

    /// <summary>
    /// Alpha also goes to the sprites and labels of the children.
    /// </summary>
    public bool AnimateColorChildren;

    /// <summary>
    /// Labels keep their own alpha and have it multiplied by the curve, instead of taking the
    /// curve's value.
    /// </summary>
    public bool AlternativeSpriteTextColorMethod;

    /// <summary>
    /// Play loops from the start over and over, and OnFinish is never raised.
    /// </summary>
    public bool PlayForever;

    public AnimationCurve ScaleX = new AnimationCurve();
    public AnimationCurve ScaleY = new AnimationCurve();
    public AnimationCurve PositionX = new AnimationCurve();
    public AnimationCurve PositionY = new AnimationCurve();
    public AnimationCurve ColorA = new AnimationCurve();

    /// <summary>
    /// Rotation about the z axis in degrees; it is animated when it has keys.
    /// </summary>
    public AnimationCurve RotationZ = new AnimationCurve();

    /// <summary>
    /// Way the clock runs while playing: 1 forwards, -1 backwards.
    /// </summary>
    public int direction = 1;

    /// <summary>
    /// Raised when a play reaches the end of the curves.
    /// </summary>
    public Action OnFinish;

    private bool _baseCollected;
    private bool _elementsCollected;
    private Vector3 _baseScale;
    private Vector3 _basePosition;
    private readonly List<SpriteRoot> _sprites = new List<SpriteRoot>();
    private readonly List<Color> _spriteColors = new List<Color>();
    private readonly List<SpriteText> _texts = new List<SpriteText>();
    private readonly List<Color> _textColors = new List<Color>();

    private float _length;
    private float _time;
    private bool _playing;

    /// <summary>
    /// Length of the animation: the time of the latest key among the animated curves.
    /// </summary>
    public float CalculateAnimationTime()
    {
        _length = 0f;
        if (AnimateScaleX) _length = Mathf.Max(_length, LastKeyTime(ScaleX));
        if (AnimateScaleY) _length = Mathf.Max(_length, LastKeyTime(ScaleY));
        if (AnimatePositionX) _length = Mathf.Max(_length, LastKeyTime(PositionX));
        if (AnimatePositionY) _length = Mathf.Max(_length, LastKeyTime(PositionY));
        if (AnimateColorA) _length = Mathf.Max(_length, LastKeyTime(ColorA));
        _length = Mathf.Max(_length, LastKeyTime(RotationZ));
        return _length;
    }

    /// <summary>
    /// Gathers the sprites and labels whose alpha is animated, with their colours, and takes the
    /// object's position and scale as the rest state (the first time only).
    /// </summary>
    public void CollectElements()
    {
        CollectBase();
        _elementsCollected = true;
        _sprites.Clear();
        _spriteColors.Clear();
        _texts.Clear();
        _textColors.Clear();
        SpriteRoot[] sprites = AnimateColorChildren ? GetComponentsInChildren<SpriteRoot>() : GetComponents<SpriteRoot>();
        foreach (SpriteRoot sprite in sprites)
        {
            _sprites.Add(sprite);
            _spriteColors.Add(sprite.Color);
        }
        SpriteText[] texts = AnimateColorChildren ? GetComponentsInChildren<SpriteText>() : GetComponents<SpriteText>();
        foreach (SpriteText text in texts)
        {
            _texts.Add(text);
            _textColors.Add(text.Color);
        }
    }

    /// <summary>
    /// Plays from the start; OnFinish is raised at the end unless PlayForever is set.
    /// </summary>
    public void Play()
    {
        Play(1);
    }

    /// <summary>
    /// Plays forwards (1) from the start, or backwards (-1) from the end to the start; the
    /// elements are gathered first if CollectElements was never called.
    /// </summary>
    public void Play(int way)
    {
        if (!_elementsCollected)
        {
            CollectElements();
        }
        CalculateAnimationTime();
        direction = way < 0 ? -1 : 1;
        _playing = true;
        Sample(direction > 0 ? 0f : _length);
        // A hidden object doesn't update: its play ends on the next tick, as nothing of it shows.
        if (!gameObject.activeInHierarchy && UnityApplication.IsInitialized())
        {
            UnityApplication.Instance().OnUpdate -= FinishHidden;
            UnityApplication.Instance().OnUpdate += FinishHidden;
        }
    }

    private void FinishHidden()
    {
        UnityApplication.Instance().OnUpdate -= FinishHidden;
        if (this == null || !_playing || gameObject.activeInHierarchy)
        {
            return;
        }
        Sample(direction > 0 ? _length : 0f);
        _playing = false;
        LangUtils.InvokeEvent(OnFinish);
    }

    /// <summary>
    /// Moves the clock to the time given in seconds from the start, playing on from there.
    /// </summary>
    public void SetTime(float time)
    {
        Sample(time);
    }

    /// <summary>
    /// Stops where it is, without raising OnFinish.
    /// </summary>
    public void Stop()
    {
        _playing = false;
    }

    /// <summary>
    /// Puts the object in its state at the time given in seconds from the start.
    /// </summary>
    public void Sample(float time)
    {
        CollectBase();
        _time = time;
        if (AnimateScaleX || AnimateScaleY)
        {
            Vector3 scale = transform.localScale;
            if (AnimateScaleX) scale.x = _baseScale.x * ScaleX.Evaluate(time);
            if (AnimateScaleY) scale.y = _baseScale.y * ScaleY.Evaluate(time);
            transform.localScale = scale;
        }
        if (AnimatePositionX || AnimatePositionY)
        {
            Vector3 position = transform.localPosition;
            if (AnimatePositionX) position.x = _basePosition.x + PositionX.Evaluate(time);
            if (AnimatePositionY) position.y = _basePosition.y + PositionY.Evaluate(time);
            transform.localPosition = position;
        }
        if (RotationZ != null && RotationZ.length > 0)
        {
            transform.localRotation = Quaternion.Euler(0f, 0f, RotationZ.Evaluate(time));
        }
        if (AnimateColorA)
        {
            float alpha = ColorA.Evaluate(time);
            for (int i = 0; i < _sprites.Count; i++)
            {
                if (_sprites[i] == null) continue;
                Color color = _spriteColors[i];
                color.a = alpha;
                _sprites[i].SetColor(color);
            }
            for (int i = 0; i < _texts.Count; i++)
            {
                if (_texts[i] == null) continue;
                Color color = _textColors[i];
                color.a = AlternativeSpriteTextColorMethod ? color.a * alpha : alpha;
                _texts[i].SetColor(color);
            }
        }
    }

    /// <summary>
    /// Puts the object in its state at a fraction (0 start, 1 end) of the animation's length.
    /// </summary>
    public void SetRelativeTime(float relativeTime)
    {
        Sample(relativeTime * CalculateAnimationTime());
    }

    protected virtual void Update()
    {
        if (!_playing)
        {
            return;
        }
        float time = _time + direction * Time.deltaTime * timeScale;
        if (time < _length && time > 0f)
        {
            Sample(time);
            return;
        }
        if (PlayForever)
        {
            Sample(direction > 0 ? (_length > 0f ? time % _length : 0f) : time + _length);
            return;
        }
        Sample(direction > 0 ? _length : 0f);
        _playing = false;
        LangUtils.InvokeEvent(OnFinish);
    }

    private void CollectBase()
    {
        if (_baseCollected)
        {
            return;
        }
        _baseCollected = true;
        _baseScale = transform.localScale;
        _basePosition = transform.localPosition;
    }

    private static float LastKeyTime(AnimationCurve curve)
    {
        if (curve == null || curve.length == 0)
        {
            return 0f;
        }
        return curve.keys[curve.length - 1].time;
    }
}
