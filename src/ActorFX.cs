/*
 * Plays a visual effect as an action. Each Start overload spawns the prefab, either as a child of
 * a game object or at a world position with optional rotation and scale, and keeps its BaseFX
 * component. A non-looped effect finishes the action through its OnFinish event, while a looped
 * one runs until the action is released. Release stops any effect that did not end by itself.
 */
using UnityEngine;

/// <summary>
/// The class to play FX (visual effect)
/// </summary>
public class ActorFX : ActorAction
{
    private BaseFX _baseFX;
    private GameObject _prefab;
    private Vector3 _position;
    private bool _handleBaseFXFinish;

    public ActorFX(GameObject prefab) : base(null)
    {
        _prefab = prefab;
    }

    public ActorFX(GameObject prefab, Vector3 position) : base(null)
    {
        _prefab = prefab;
        _position = position;
    }

    private void Handle_BaseFXFinish()
    {
        _handleBaseFXFinish = true;
        Finish();
    }

    public override void Start()
    {
        // Uses the constructor's position, which is the zero vector when only a prefab was given.
        Start(_position);
    }

    public void Start(GameObject go)
    {
        base.Start();

        GameObject clone = UnityUtils.InstantiatePrefabAsChildCached( go, _prefab, _prefab.name );
        _baseFX = clone.GetComponent<BaseFX>();
        if (!_baseFX.looped)
        {
            _baseFX.OnFinish += Handle_BaseFXFinish;
        }
    }

    public void Start(Vector3 position)
    {
        base.Start();

        GameObject clone = GameObjectCache.Instantiate( _prefab, position, Quaternion.identity );
        _baseFX = clone.GetComponent<BaseFX>();
        if (!_baseFX.looped)
        {
            _baseFX.OnFinish += Handle_BaseFXFinish;
        }
    }

    public void Start(Vector3 position, float scale)
    {
        Start(position, Quaternion.identity, scale);
    }

    public void Start(Vector3 position, Quaternion rotation, float scale)
    {
        base.Start();

        var clone = GameObjectCache.Instantiate( _prefab, position, rotation );
        _baseFX = clone.GetComponent<BaseFX>();
        // Positive infinity falls back to a scale of 10.
        _baseFX.SetScale(!float.IsPositiveInfinity(scale) ? scale : 10f);
        if (!_baseFX.looped)
        {
            _baseFX.OnFinish += Handle_BaseFXFinish;
        }
    }

    public void Start(Vector3 position, Vector2 direction, float scale)
    {
        // Lays the 2D direction on the ground plane, mapping x to x and y to z.
        Quaternion rotation = Quaternion.LookRotation(new Vector3(direction.x, 0, direction.y));
        Start(position, rotation, scale);
    }

    /// <summary>
    /// Unsubscribes before terminating, and skips Terminate when the effect has already reported
    /// its end.
    /// </summary>
    protected override void Release()
    {
        if (_baseFX != null)
        {
            _baseFX.OnFinish -= Handle_BaseFXFinish;
            if (!_handleBaseFXFinish)
            {
                _baseFX.Terminate();
            }
            _baseFX = null;
        }
        base.Release();
    }
}
