using UnityEngine;

/// <summary>
/// The dungeon's camera: placed by the room, intro and transition animations, with its far plane
/// and the shadow camera that follows the view.
/// </summary>
public class DungeonCameraController : GameProcess
{
    private DungeonContext _ctx;

    public DungeonCameraController(DungeonContext ctx)
    {
        _ctx = ctx;
    }

    public Camera mainCamera
    {
        get { throw new System.NotImplementedException(); }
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
        throw new System.NotImplementedException();
    }
}
