using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool of instances by prefab. Instantiate takes a pooled instance when there is one, Destroy
/// puts an instance made here back (inactive), PrecacheGameObject fills the pool ahead and Reset
/// destroys everything pooled (before a level change).
/// </summary>
public static class GameObjectCache
{
    private static Dictionary<GameObject, Stack<GameObject>> _pool = new Dictionary<GameObject, Stack<GameObject>>();
    private static Dictionary<GameObject, GameObject> _prefabOf = new Dictionary<GameObject, GameObject>();

    public static GameObject Instantiate(GameObject prefab)
    {
        Stack<GameObject> free;
        if (_pool.TryGetValue(prefab, out free))
        {
            while (free.Count > 0)
            {
                GameObject go = free.Pop();
                if (go != null)
                {
                    go.SetActive(true);
                    return go;
                }
            }
        }

        GameObject instance = Object.Instantiate(prefab);
        _prefabOf[instance] = prefab;
        return instance;
    }

    public static GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        GameObject go = Instantiate(prefab);
        go.transform.position = position;
        go.transform.rotation = rotation;
        return go;
    }

    public static T Instantiate<T>(T prefab, Vector3 position, Quaternion rotation) where T : Object
    {
        return Instantiate(prefab as GameObject, position, rotation) as T;
    }

    /// <summary>
    /// An instance not made here is destroyed.
    /// </summary>
    public static void Destroy(GameObject instance)
    {
        GameObject prefab;
        if (instance != null && _prefabOf.TryGetValue(instance, out prefab))
            Destroy(prefab, instance);
        else if (instance != null)
            Object.Destroy(instance);
    }

    public static void Destroy(GameObject prefab, GameObject instance)
    {
        if (instance == null)
            return;

        Stack<GameObject> free;
        if (!_pool.TryGetValue(prefab, out free))
        {
            free = new Stack<GameObject>();
            _pool[prefab] = free;
        }

        _prefabOf[instance] = prefab;
        instance.SetActive(false);
        if (!free.Contains(instance))
            free.Push(instance);
    }

    /// <summary>
    /// Makes instances until amount of them wait in the pool.
    /// </summary>
    public static void PrecacheGameObject(GameObject prefab, int amount)
    {
        if (prefab == null)
            return;

        Stack<GameObject> free;
        int have = _pool.TryGetValue(prefab, out free) ? free.Count : 0;
        for (int i = have; i < amount; ++i)
        {
            GameObject instance = Object.Instantiate(prefab);
            Destroy(prefab, instance);
        }
    }

    /// <summary>
    /// Destroys the pooled instances of one prefab.
    /// </summary>
    public static void Reset(GameObject prefab)
    {
        Stack<GameObject> free;
        if (prefab == null || !_pool.TryGetValue(prefab, out free))
            return;

        foreach (var go in free)
        {
            if (go != null)
            {
                _prefabOf.Remove(go);
                Object.Destroy(go);
            }
        }
        _pool.Remove(prefab);
    }

    public static void Reset()
    {
        foreach (var free in _pool.Values)
        {
            foreach (var go in free)
            {
                if (go != null)
                    Object.Destroy(go);
            }
        }
        _pool.Clear();
        _prefabOf.Clear();
    }
}
