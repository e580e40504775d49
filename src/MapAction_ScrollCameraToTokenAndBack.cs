using UnityEngine;

/// <summary>
/// Scrolls the map camera from one token to another and back, each way in the given seconds.
/// While it runs it stands in the context's view actions, where a drag on the map finds it and
/// cuts it short; it ends with the camera on the first token again.
/// </summary>
public class MapAction_ScrollCameraToTokenAndBack : GameAction
{
    private MapContext _ctx;
    private Token _fromToken;
    private Token _toToken;
    private float _time;

    private MapCameraController _camera;
    private float _startTime;

    public MapAction_ScrollCameraToTokenAndBack(MapContext ctx, Token fromToken, Token toToken, float time)
    {
        _ctx = ctx;
        _fromToken = fromToken;
        _toToken = toToken;
        _time = time;
    }

    public override void Start()
    {
        base.Start();

        _camera = _ctx.viewProcesses.Get<MapCameraController>();
        _startTime = Time.time;

        _ctx.viewActions.Add(this);
        _ctx.app.unityApplication.OnUpdate += Update;
    }

    private void Update()
    {
        // 0 to 1 is the way there, 1 to 2 the way back; a zero time ends on the first frame.
        float normTime = _time > 0f ? (Time.time - _startTime) / _time : 2f;

        if (normTime < 1f)
        {
            _camera.TeleportCameraToPoint(Vector3.Lerp(_fromToken.position, _toToken.position, normTime));
            return;
        }

        _camera.TeleportCameraToPoint(Vector3.Lerp(_toToken.position, _fromToken.position, normTime - 1f));

        if (normTime >= 2f)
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
