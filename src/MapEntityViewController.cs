using UnityEngine;

/// <summary>
/// The animated view of a map entity's token: appear and disappear ("despawn") animations, the
/// idle state that shows its highlight ("idle", "cidle", "saidle", "aidle", ...) and its icon.
/// OnAnimFinished gets the name of each animation that ends.
/// The clips are those of the Animation on the token's object or below it, named as played:
/// "spawn" for the appear, "despawn" for the disappear and the state names. A state switched to
/// while the appear or the disappear plays waits for its end; after the appear the state plays.
/// An animation the object has no clip for ends at once.
/// </summary>
public class MapEntityViewController : MonoBehaviour
{
    public event System.Action<string> OnAnimFinished;

    /// <summary>
    /// The icon over the token (a required hero's portrait), shown only with an icon parameter;
    /// none for tokens without an icon.
    /// </summary>
    public MapVisual icon;

    private const string APPEAR_ANIMATION = "spawn";
    private const string DISAPPEAR_ANIMATION = "despawn";

    private Animation _animation;
    private string _stateName;
    private string _playingName;

    public void Appear()
    {
        Play(APPEAR_ANIMATION);
    }

    public void Disappear()
    {
        Play(DISAPPEAR_ANIMATION);
    }

    public void SwitchState(string stateName)
    {
        _stateName = stateName;

        if (APPEAR_ANIMATION == _playingName || DISAPPEAR_ANIMATION == _playingName)
            return;

        Play(stateName);
    }

    public void SetIconParameter(string iconParameter)
    {
        if (null == icon)
            return;

        bool hasIcon = !string.IsNullOrEmpty(iconParameter);
        icon.gameObject.SetActive(hasIcon);
        if (hasIcon)
        {
            icon.SetProperty(iconParameter);
        }
    }

    private void Play(string animationName)
    {
        _playingName = animationName;

        // Looked up on first use: a token's object may stay inactive (and without Awake) until
        // it is shown.
        if (null == _animation)
        {
            Animation[] animations = GetComponentsInChildren<Animation>(true);
            _animation = animations.Length > 0 ? animations[0] : null;
        }

        if (null != _animation)
        {
            _animation.Play(animationName);
        }
    }

    /// <summary>
    /// Runs after the frame's animations have moved on, so an animation is reported in the frame
    /// it ends.
    /// </summary>
    private void LateUpdate()
    {
        if (null == _playingName || (null != _animation && _animation.IsPlaying(_playingName)))
            return;

        string finishedName = _playingName;
        _playingName = null;

        if (APPEAR_ANIMATION == finishedName && null != _stateName)
        {
            Play(_stateName);
        }

        if (null != OnAnimFinished)
        {
            OnAnimFinished(finishedName);
        }
    }
}
