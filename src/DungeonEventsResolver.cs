/// <summary>
/// The battle's turning points: when the last hero falls the fail sequence runs (isFail), and a
/// bought revive runs the resurrection (isRessurect). The fail sequence stops by itself when a
/// hero is alive again; isFail stays set while the fail window is open.
/// </summary>
public class DungeonEventsResolver : GameProcess
{
    private DungeonContext _ctx;
    private GameAction _current;

    public DungeonEventsResolver(DungeonContext ctx)
    {
        _ctx = ctx;
    }

    public bool isFail { get; private set; }

    public bool isRessurect { get; private set; }

    public override void Start()
    {
        base.Start();
        _ctx.processes.Get<ActorsResolver>().events.OnAllHeroesKill += Handle_AllHeroesKilled;
    }

    private void Handle_AllHeroesKilled()
    {
        if (isFail || isRessurect)
            return;

        isFail = true;
        var fail = new DungeonAction_HandleCombatFail(_ctx);
        fail.OnTerminate += (a) => { isFail = false; };
        Run(fail);
    }

    public void StartRessurect()
    {
        isFail = false;
        isRessurect = true;
        var ressurect = new DungeonAction_HandleRessurection(_ctx);
        ressurect.OnFinish += (a) => { isRessurect = false; };
        ressurect.OnTerminate += (a) => { isRessurect = false; };
        Run(ressurect);
    }

    private void Run(GameAction action)
    {
        _current = action;
        action.Start();
    }

    protected override void Release()
    {
        if (actionState == ActionState.Started)
            _ctx.processes.Get<ActorsResolver>().events.OnAllHeroesKill -= Handle_AllHeroesKilled;

        if (_current != null)
            _current.Terminate();
        _current = null;
        base.Release();
    }
}
