using UnityEngine;

/// <summary>
/// Scrolls the map camera to the token in the given seconds.
/// While it runs it stands in the context's view actions, where a drag on the map finds it and
/// cuts it short; it goes from the point the camera looks at to the token, one step per frame,
/// and ends with the camera on the token.
/// </summary>
public class MapAction_ScrollCameraToToken : GameAction
{
    private MapContext _ctx;
    private Token _token;
    private float _time;

    private MapCameraController _camera;
    private Vector3 _fromPoint;
    private float _startTime;

    public MapAction_ScrollCameraToToken(MapContext ctx, Token token, float time)
    {
        _ctx = ctx;
        _token = token;
        _time = time;
    }

    public override void Start()
    {
        base.Start();

        _camera = _ctx.viewProcesses.Get<MapCameraController>();
        _fromPoint = _camera.GetGroundPosition();
        _startTime = Time.time;

        _ctx.viewActions.Add(this);
        _ctx.app.unityApplication.OnUpdate += Update;
    }

    private void Update()
    {
        // A zero time goes to the token on the first frame.
        float normTime = _time > 0f ? (Time.time - _startTime) / _time : 1f;

        // The token's position is read each frame, so a token that moves (the hero) is followed.
        _camera.TeleportCameraToPoint(Vector3.Lerp(_fromPoint, _token.position, normTime));

        if (normTime >= 1f)
        {
            Finish();
        }
    }

    protected override void Release()
    {
        if (ActionState.Started == actionState)
        {
            _ctx.app.unityApplication.OnUpdate -= Update;
            _ctx.viewActions.Remove(this);
        }

        base.Release();
    }
}
