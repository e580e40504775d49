using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Part of the map camera that places UI objects over map objects.
/// A UI object handed to Locate stands at a map point (where it is when handed over); each
/// frame it is put where that point shows through the map camera, in the UI camera's view at a
/// fixed depth in front of it, as a health bar follows its actor. There is one locator, the map
/// camera's, from Init until the camera goes.
/// </summary>
public class UIObjectLocator : MonoBehaviour
{
    /// <summary>
    /// How far in front of the UI camera the objects stand.
    /// </summary>
    private const float UI_DEPTH = 60f;

    private static UIObjectLocator _instance;

    private Camera _mapCamera;
    private Camera _uiCamera;
    private Dictionary<Transform, Vector3> _mapPoints = new Dictionary<Transform, Vector3>();

    public void Init(App app)
    {
        _instance = this;
        _mapCamera = GetComponent<Camera>();
        _uiCamera = app.uiCamera;
    }

    /// <summary>
    /// Keeps the UI object over the map point where it stands now; handed over again, it takes
    /// its new point. Without a map camera the object stays where it is.
    /// </summary>
    public static void Locate(Transform uiObject)
    {
        if (null != _instance)
        {
            _instance._mapPoints[uiObject] = uiObject.position;
        }
    }

    private void LateUpdate()
    {
        foreach (var pair in new List<KeyValuePair<Transform, Vector3>>(_mapPoints))
        {
            // Objects destroyed with their level are let go.
            if (null == pair.Key)
            {
                _mapPoints.Remove(pair.Key);
                continue;
            }

            pair.Key.position = MapToUICamera(pair.Value);
        }
    }

    private Vector3 MapToUICamera(Vector3 mapPoint)
    {
        Vector3 viewportPoint = _mapCamera.WorldToViewportPoint(mapPoint);
        // A point behind the map camera is mirrored so the object still lands on the side where
        // the map point is.
        if (viewportPoint.z < 0f)
        {
            viewportPoint = -viewportPoint;
        }

        Vector3 position = _uiCamera.ViewportToWorldPoint(viewportPoint);
        position.z = _uiCamera.transform.position.z + UI_DEPTH;
        return position;
    }

    private void OnDestroy()
    {
        if (this == _instance)
        {
            _instance = null;
        }
    }
}
