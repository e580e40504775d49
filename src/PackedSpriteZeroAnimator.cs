using UnityEngine;

/// <summary>
/// Plays the sprite's animation number 0 after a start delay, once or looped with a pause
/// between the loops; Reset puts it back to its first frame. It runs on real time, as it plays
/// in dialogs, which stop the game's time.
/// </summary>
[RequireComponent(typeof(PackedSprite))]
public class PackedSpriteZeroAnimator : MonoBehaviour
{
    private PackedSprite _sprite;
    private bool _playing;
    private bool _loop;
    private float _loopPause;
    /// <summary>
    /// Real time at which the animation plays next.
    /// </summary>
    private float _nextPlayTime;

    public void StartAnimation(float delay)
    {
        StartAnimation(delay, false, 0f);
    }

    public void StartAnimation(float delay, bool loop, float loopPause)
    {
        Reset();
        _loop = loop;
        _loopPause = loopPause;
        _nextPlayTime = Time.realtimeSinceStartup + delay;
        _playing = true;
    }

    public void Reset()
    {
        _playing = false;
        sprite.SetState(0);
    }

    private PackedSprite sprite
    {
        get
        {
            if (_sprite == null)
            {
                _sprite = GetComponent<PackedSprite>();
            }
            return _sprite;
        }
    }

    void Update()
    {
        if (!_playing || Time.realtimeSinceStartup < _nextPlayTime)
        {
            return;
        }

        sprite.PlayAnim(0);
        if (_loop)
        {
            // The next play starts once this one has ended and the pause has passed.
            float length = sprite.animations.Count > 0 ? sprite.animations[0].GetDuration() : 0f;
            _nextPlayTime = Time.realtimeSinceStartup + length + _loopPause;
        }
        else
        {
            _playing = false;
        }
    }
}
