using UnityEngine;

/// <summary>
/// Shows the tutorial finger on the UI camera pointing at a place (a UI position, or an actor seen
/// through camera3d), moving on to finishPosHandler when one is given; it runs until terminated,
/// or hides by itself with autoHide.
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

    private App _app;
    private Params _params;

    public ActionTutorialFinger(App app, Params param)
    {
        _app = app;
        _params = param;
    }

    public override void Start()
    {
        throw new System.NotImplementedException();
    }
}
