using UnityEngine;

/// <summary>
/// The attachment points (dummies) of a character model: where effects, weapons and projectiles
/// are placed.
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

    public DummyMgr(Transform root)
    {
        throw new System.NotImplementedException();
    }

    public Transform arrowDummy
    {
        get { throw new System.NotImplementedException(); }
    }

    public Transform torsoDummy
    {
        get { throw new System.NotImplementedException(); }
    }

    public Transform headDummy
    {
        get { throw new System.NotImplementedException(); }
    }

    public Transform Get(Type type)
    {
        throw new System.NotImplementedException();
    }
}
