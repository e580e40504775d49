using UnityEngine;

/// <summary>
/// Shows the tutorial finger on the UI camera pointing at a place (a UI position, or an actor seen
/// through camera3d), gliding on to finishPosHandler when one is given; it runs until terminated.
/// With autoHide the finger hides a moment after it arrives and then shows the glide again.
/// </summary>
public class ActionTutorialFinger : GameAction
{
    public class Params
    {
        public Camera uiCamera;
        public Vector3 startPosition;
        public IPosition3DHandler startPosHandler;
        public IPosition3DHandler finishPosHandler;
        public Camera camera3d;
        public bool autoHide;
        public float zShift;

        public Params(Camera uiCamera, Vector3 startPosition)
        {
            this.uiCamera = uiCamera;
            this.startPosition = startPosition;
        }

        public Params(Camera uiCamera, IPosition3DHandler startPosHandler)
        {
            this.uiCamera = uiCamera;
            this.startPosHandler = startPosHandler;
        }
    }

    private static readonly string PREFAB_NAME = "TutorialFinger";

    /// <summary>
    /// Real seconds an auto-hiding finger stays where it points before it hides, and stays hidden.
    /// </summary>
    private static readonly float AUTO_HIDE_DELAY_SEC = 1f;

    private App _app;
    private Params _params;
    private TutorialFinger _finger;
    private float _hideTime = float.PositiveInfinity;
    private float _showTime = float.PositiveInfinity;

    public ActionTutorialFinger(App app, Params param)
    {
        _app = app;
        _params = param;
    }

    public override void Start()
    {
        base.Start();

        _finger = GameObjectCache.Instantiate(AssetBundlesUtils.LoadPrefab(App.uiPath + PREFAB_NAME)).GetComponent<TutorialFinger>();
        _finger.zShift = _params.zShift;
        _finger.camera3d = _params.camera3d;
        _finger.cameraUI = _params.uiCamera;

        _finger.DestinationReached += Handle_DestinationReached;
        Point();

        UnityApplication.Instance().OnUpdate += Handle_Update;
    }

    private void Point()
    {
        if (null != _params.startPosHandler)
        {
            _finger.Set3dPosition(_params.startPosHandler.GetPosition());
        }
        else
        {
            _finger.SetUIPosition(_params.startPosition);
        }
        _finger.Flash();

        if (null != _params.finishPosHandler)
        {
            _finger.Set3dDestination(_params.finishPosHandler.GetPosition());
        }
        else if (_params.autoHide)
        {
            _hideTime = Time.realtimeSinceStartup + AUTO_HIDE_DELAY_SEC;
        }
    }

    private void Handle_DestinationReached()
    {
        if (_params.autoHide)
        {
            _hideTime = Time.realtimeSinceStartup + AUTO_HIDE_DELAY_SEC;
        }
    }

    /// <summary>
    /// Real time, so that the finger hides even while the game time stands.
    /// </summary>
    private void Handle_Update()
    {
        if (Time.realtimeSinceStartup >= _hideTime)
        {
            _hideTime = float.PositiveInfinity;
            _showTime = Time.realtimeSinceStartup + AUTO_HIDE_DELAY_SEC;
            UnityUtils.SetVisible(_finger.gameObject, false);
        }
        else if (Time.realtimeSinceStartup >= _showTime)
        {
            _showTime = float.PositiveInfinity;
            UnityUtils.SetVisible(_finger.gameObject, true);
            Point();
        }
    }

    protected override void Release()
    {
        if (actionState == ActionState.Started)
        {
            UnityApplication.Instance().OnUpdate -= Handle_Update;
            _finger.DestinationReached -= Handle_DestinationReached;
            GameObjectCache.Destroy(_finger.gameObject);
            _finger = null;
        }

        base.Release();
    }
}
