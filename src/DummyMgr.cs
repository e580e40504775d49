using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The attachment points (dummies) of a character model: where effects, weapons and projectiles
/// are placed. A dummy is the model's child object named as its type (e.g. "MAIN_HAND", the names
/// the data uses for dummies); a model without it places things at its root.
/// </summary>
public class DummyMgr
{
    public enum Type
    {
        TOP,
        MAIN_HAND,
        OFF_HAND,
        MAIN_HAND_TWO_HANDED,
        OFF_HAND_TWO_HANDED,
        QUIVER,
        ARROW,
        NUM_DUMMIES
    }

    private const string TORSO = "TORSO";

    private Transform _root;
    private Dictionary<Type, Transform> _dummies = new Dictionary<Type, Transform>();
    private Transform _torso;

    public DummyMgr(Transform root)
    {
        _root = root;
        for (Type type = Type.TOP; type < Type.NUM_DUMMIES; type++)
        {
            _dummies[type] = Find(type.ToString());
        }
        _torso = Find(TORSO);
    }

    /// <summary>
    /// Where projectiles leave from.
    /// </summary>
    public Transform arrowDummy
    {
        get { return Get(Type.ARROW); }
    }

    /// <summary>
    /// Where projectiles aim at.
    /// </summary>
    public Transform torsoDummy
    {
        get { return _torso; }
    }

    /// <summary>
    /// The top of the model, where effects over the head go.
    /// </summary>
    public Transform headDummy
    {
        get { return Get(Type.TOP); }
    }

    public Transform Get(Type type)
    {
        Transform dummy;
        return _dummies.TryGetValue(type, out dummy) ? dummy : _root;
    }

    private Transform Find(string name)
    {
        Transform dummy = UnityUtils.FindTransform(_root, name, true);
        return dummy != null ? dummy : _root;
    }
}
