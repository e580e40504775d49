/// <summary>
/// The order the map hero carries out (walk to a token and deal with it); a new order replaces the
/// running one.
/// </summary>
public class MapOrdersResolver : GameProcess
{
    private MapContext _ctx;
    private GameAction _currentOrder;

    public MapOrdersResolver(MapContext ctx)
    {
        _ctx = ctx;
    }

    /// <summary>
    /// Terminates the running order and starts the new one.
    /// </summary>
    public void ChangeCurrentHeroOrderBy(GameAction order)
    {
        if (_currentOrder != null)
            _currentOrder.Terminate();

        _currentOrder = order;
        _currentOrder.Start();
    }

    public void ChangeCurrentHeroOrderBy(GameAction order, bool canBeGrabbed)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// How near the hero must come to the token to deal with it; zero for tokens that are not
    /// scene objects.
    /// </summary>
    public float GetInteractionDistance(Token token)
    {
        throw new System.NotImplementedException();
    }

    protected override void Release()
    {
        if (_currentOrder != null)
            _currentOrder.Terminate();
        _currentOrder = null;
        base.Release();
    }
}
