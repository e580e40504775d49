using UnityEngine;

/// <summary>
/// Small helpers over game objects and transforms: showing and hiding, finding children by
/// name, making children from prefabs and flattening positions onto the ground plane.
/// </summary>
public static class UnityUtils
{
    /// <summary>
    /// Shows or hides the object together with all of its children. A null object is skipped.
    /// </summary>
    public static void SetVisible(this GameObject go, bool visible)
    {
        if (go == null)
        {
            return;
        }
        go.SetActiveRecursively(visible);
    }

    /// <summary>
    /// True when the object exists and is active.
    /// </summary>
    public static bool GetVisible(GameObject go)
    {
        return go != null && go.active;
    }

    /// <summary>
    /// Finds a child object by name; with recursive set, the whole subtree is searched depth
    /// first. Null when there is none.
    /// </summary>
    public static GameObject FindChild(GameObject parent, string name, bool recursive = true)
    {
        if (parent == null)
        {
            return null;
        }
        Transform found = FindTransform(parent.transform, name, recursive);
        return found != null ? found.gameObject : null;
    }

    /// <summary>
    /// Finds a child transform by name; with recursive set, the whole subtree is searched depth
    /// first. Null when there is none.
    /// </summary>
    public static Transform FindTransform(Transform parent, string name, bool recursive = true)
    {
        if (parent == null)
        {
            return null;
        }
        foreach (Transform child in parent)
        {
            if (child.name == name)
            {
                return child;
            }
            if (recursive)
            {
                Transform found = FindTransform(child, name, true);
                if (found != null)
                {
                    return found;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the component of the object, adding it first when the object has none.
    /// </summary>
    public static T GetComponent<T>(GameObject go) where T : Component
    {
        T component = go.GetComponent<T>();
        if (component == null)
        {
            component = go.AddComponent<T>();
        }
        return component;
    }

    /// <summary>
    /// Fits a label to its box after its text has changed, through the TextScale beside it.
    /// A label without a TextScale keeps its size.
    /// </summary>
    public static void Scale(this SpriteText text)
    {
        if (text == null)
        {
            return;
        }
        TextScale textScale = text.GetComponent<TextScale>();
        if (textScale != null)
        {
            textScale.Scale();
        }
    }

    /// <summary>
    /// Drops the height of a world position: (x, y, z) becomes the ground point (x, z).
    /// </summary>
    public static Vector2 CutYAxis(this Vector3 position)
    {
        return new Vector2(position.x, position.z);
    }

    /// <summary>
    /// Maps a world position seen by the game camera to the same place in the UI camera's space.
    /// </summary>
    public static Vector3 GameToUI(Camera gameCamera, Vector3 position)
    {
        Vector3 view = gameCamera.WorldToViewportPoint(position);
        return App.Instance().uiCamera.ViewportToWorldPoint(view);
    }

    /// <summary>
    /// Puts the transform back to zero position, no rotation and unit scale under its parent.
    /// </summary>
    public static void ResetTransform(Transform transform)
    {
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Full scene path of the transform, the names from the root down joined by '/'.
    /// </summary>
    public static string GetPath(Transform transform)
    {
        string path = transform.name;
        for (Transform parent = transform.parent; parent != null; parent = parent.parent)
        {
            path = parent.name + "/" + path;
        }
        return path;
    }

    /// <summary>
    /// Returns the root object with this name, creating an empty one when the scene has none.
    /// </summary>
    public static GameObject GetOrCreateRootNode(string name)
    {
        GameObject root = GameObject.Find(name);
        if (root == null)
        {
            root = new GameObject(name);
        }
        return root;
    }

    /// <summary>
    /// Instantiates the prefab as a named child of the parent, placed at the parent's origin.
    /// </summary>
    public static GameObject InstantiatePrefabAsChild(GameObject parent, GameObject prefab, string name)
    {
        return AttachChild(parent, (GameObject)Object.Instantiate(prefab), name);
    }

    /// <summary>
    /// Same as InstantiatePrefabAsChild, but takes the copy from the game object cache.
    /// </summary>
    public static GameObject InstantiatePrefabAsChildCached(GameObject parent, GameObject prefab, string name)
    {
        return AttachChild(parent, GameObjectCache.Instantiate(prefab), name);
    }

    /// <summary>
    /// Destroys the scene object with this name, if there is one.
    /// </summary>
    public static void DestroyGameObjectSafely(string name)
    {
        GameObject go = GameObject.Find(name);
        if (go != null)
        {
            Object.Destroy(go);
        }
    }

    private static GameObject AttachChild(GameObject parent, GameObject child, string name)
    {
        child.name = name;
        child.transform.parent = parent.transform;
        ResetTransform(child.transform);
        return child;
    }
}
