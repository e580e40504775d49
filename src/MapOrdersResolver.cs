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

    /// <summary>
    /// An order given at a mine. While the mine has gold to grab (canBeGrabbed) the hero goes
    /// there, so the order replaces the running one; otherwise the hero has nothing to fetch there:
    /// it goes on with its running order and the new one is carried out beside it.
    /// </summary>
    public void ChangeCurrentHeroOrderBy(GameAction order, bool canBeGrabbed)
    {
        if (canBeGrabbed)
        {
            ChangeCurrentHeroOrderBy(order);
            return;
        }

        order.Start();
    }

    /// <summary>
    /// How near the hero must come to the token to deal with it: the token's radius (half its
    /// scale); zero for tokens that are not scene objects.
    /// </summary>
    public float GetInteractionDistance(Token token)
    {
        // Only a token bound to an object in the scene (found there, spawned or handed over) has a
        // size to come up to.
        if (token.GetGameObject() == null)
            return 0f;

        return token.GetRadius();
    }

    protected override void Release()
    {
        if (_currentOrder != null)
            _currentOrder.Terminate();
        _currentOrder = null;
        base.Release();
    }
}
