using UnityEngine;

/// <summary>
/// Base of the app's screen contexts (map, dungeon, UI). Initialize runs once at boot; StartUp
/// opens the context with the handoff from the previous one and Shutdown closes it and returns
/// the handoff for the next one. started is true between the two.
/// </summary>
public abstract class Context
{
    /// <summary>
    /// How far the start of a battle chosen on the map got (MapContext.BattleStartInfo.stage).
    /// </summary>
    public enum BattleStage
    {
        DIFFICULTY_STAGE,
        READY_TO_START
    }

    public App app;

    protected bool _started;

    public bool started
    {
        get { return _started; }
    }

    public MissionManager missionManager
    {
        get { return app.coreCtx.missionManager; }
    }

    protected Context(App app)
    {
        this.app = app;
    }

    public abstract string Name();

    public abstract Camera mainCamera { get; }

    public abstract void Initialize();

    /// <summary>
    /// Destroys a scene object the context holds, as a component would.
    /// </summary>
    protected static void Destroy(Object obj)
    {
        Object.Destroy(obj);
    }

    public virtual void StartUp(object inputData)
    {
        _started = true;
    }

    /// <summary>
    /// The base hands nothing on; overrides return the handoff for the next context.
    /// </summary>
    public virtual object Shutdown()
    {
        _started = false;
        return null;
    }
}
