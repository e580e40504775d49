using UnityEngine;

/// <summary>
/// Walks the map hero to a point of the terrain.
/// The map has no paths to find: the hero goes straight over the ground, at HERO_SPEED, a step
/// each frame, and stays at its own height. On the way it clears the fog around itself, as the
/// intro does where it stands, and the camera takes it up again when it walks out of view. Its
/// place goes to the MapHero entity, so the save keeps it; the action ends on arrival.
/// </summary>
public class MapAction_MoveHeroToPoint : GameAction
{
    /// <summary>
    /// Map units the hero walks in a second of game time.
    /// </summary>
    public const float HERO_SPEED = 20f;

    private MapContext _ctx;
    private Vector3 _point;

    public MapAction_MoveHeroToPoint(MapContext ctx, Vector3 point)
    {
        _ctx = ctx;
        _point = point;
    }

    public override void Start()
    {
        base.Start();

        _ctx.app.unityApplication.OnUpdate += Update;
    }

    private void Update()
    {
        Vector3 position = _ctx.heroToken.position;
        Vector3 target = new Vector3(_point.x, position.y, _point.z);
        Vector3 way = target - position;
        float step = HERO_SPEED * Time.deltaTime;

        bool arrived = way.magnitude <= step;
        position = arrived ? target : position + way.normalized * step;

        _ctx.heroToken.position = position;
        _ctx.hero.position = position;

        if (_ctx.fogOfWar != null)
        {
            _ctx.fogOfWar.PostMaskCircleBounded(position, 1);
        }

        if (!_ctx.IsHeroOnScreen())
        {
            _ctx.viewProcesses.Get<MapCameraController>().LockCameraOnToken(_ctx.heroToken);
        }

        if (arrived)
        {
            _ctx.app.saveFlags.Set(SaveManager.SaveType.Map);
            _ctx.app.saveFlags.Set(SaveManager.SaveType.FogOfWar);
            Finish();
        }
    }

    protected override void Release()
    {
        if (ActionState.Started == actionState)
        {
            _ctx.app.unityApplication.OnUpdate -= Update;
        }

        base.Release();
    }
}
