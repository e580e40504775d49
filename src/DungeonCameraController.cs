using UnityEngine;

/// <summary>
/// The dungeon's camera: placed by the room, intro and transition animations, with its far plane
/// and the shadow camera that follows the view.
/// </summary>
public class DungeonCameraController : GameProcess
{
    private const string CAMERA_OBJECT = "DungeonCamera";
    private const string SHADOW_CAMERA_OBJECT = "ShadowCamera";

    private DungeonContext _ctx;
    private Camera _camera;

    public DungeonCameraController(DungeonContext ctx)
    {
        _ctx = ctx;
    }

    /// <summary>
    /// The camera of the dungeon scene's "DungeonCamera" object (the object the combat input also
    /// casts its rays from); null while the scene has none.
    /// </summary>
    public Camera mainCamera
    {
        get
        {
            if (_camera == null)
            {
                GameObject go = GameObject.Find(CAMERA_OBJECT);
                _camera = go != null ? go.GetComponent<Camera>() : null;
            }
            return _camera;
        }
    }

    public void SetCameraLocation(Vector3 position, Quaternion rotation)
    {
        mainCamera.transform.position = position;
        mainCamera.transform.rotation = rotation;
    }

    public void SetFarClippingPlane(float distance)
    {
        mainCamera.farClipPlane = distance;
    }

    /// <summary>
    /// Places the shadow camera for a view from the given position.
    /// </summary>
    public void SetupShadowCamera(Vector3 viewPosition)
    {
        if (!App.shadowsEnabled)
            return;

        // The shadow camera keeps its height and angle and moves over the ground under the view.
        GameObject shadow = GameObject.Find(SHADOW_CAMERA_OBJECT);
        if (shadow != null)
            shadow.transform.position = new Vector3(viewPosition.x, shadow.transform.position.y, viewPosition.z);
    }
}
