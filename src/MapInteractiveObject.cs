/*
 * Wraps one map entity together with its token and trigger so they can be shown, enabled,
 * serialized, animated and restyled as a unit. The constructor resolves all three from whichever
 * one it is given, then syncs the visible and enabled flags from the token and trigger. The
 * property setters push values down to each part that is present. UpdateVisualState turns the
 * entity's visual state into a state name on the token's view controller.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class MapInteractiveObject 
{
    MapEntity _mapEntity;
    Token _token;
    Trigger _trigger;
    MapContext _ctx;

    bool _visible;
    bool _enabled;
    bool _shouldSerialize;
        
    /// <summary>
    /// The context's entities must be loaded. For a MapEntity source, its links must already be
    /// updated, since they are copied as they stand.
    /// </summary>
    public MapInteractiveObject(MapContext ctx, Entity source)
    {
        _ctx = ctx;
        InitByEntity(source);
    }
    
    public Token token
    {
        get { return _token; }
        private set { }
    }
    
    public MapEntity mapEntity
    {
        get { return _mapEntity; }
        private set { }
    }
    
    public Trigger trigger
    {
        get { return _trigger; }
        private set { }
    }

    public bool visible
        { get { return _visible; } set { SetVisible(value); } }

    public bool enabled
        { get { return _enabled; } set { SetEnabled(value); } }

    public bool shouldSerialize
        { get { return _shouldSerialize; } set { SetShouldSerialize(value); } }

    /// <summary>
    /// Does nothing unless the context has started, the wrapper is visible and the token has a view
    /// controller. The appear animation plays only when animType is not None, but the visuals are
    /// refreshed either way.
    /// </summary>
    public void AppearOnMap(AppearanceAnimation animType)
    {
        if (!_ctx.started || !visible || token == null)
        {
            return;
        }

        var go = token.GetGameObject();
        if (null == go)
        {
            return;
        }
        
        var viewController = go.GetComponent<MapEntityViewController>();
        if ( null == viewController )
        {
            return;
        }
        
        if ( animType != AppearanceAnimation.None )
        {
            viewController.Appear();
        }

        UpdateVisualState();
    }

    /// <summary>
    /// The same guards apply as in AppearOnMap. Hiding and disabling wait for the despawn animation
    /// to report through Handle_AnimationFinished, which is subscribed on every call.
    /// </summary>
    public void DisappearFromMap()
    {
        if (!_ctx.started || !visible || token == null)
        {
            return;
        }

        var go = token.GetGameObject();
        if (null == go)
        {
            return;
        }

        var viewController = go.GetComponent<MapEntityViewController>();
        if ( null == viewController )
        {
            return;
        }

        viewController.OnAnimFinished += Handle_AnimationFinished;
        viewController.Disappear();
    }

    /// <summary>
    /// Animation names other than "despawn" are ignored.
    /// </summary>
    public void Handle_AnimationFinished( string animationName )
    {
        if ( "despawn" == animationName )
        {
            visible = false;
            enabled = false;
        }
    }

    /// <summary>
    /// The trigger's enabled flag and the token's interactivity both follow the value; a null part
    /// is skipped.
    /// </summary>
    private void SetEnabled(bool enabled)
    {
        _enabled = enabled;

        if (null != _trigger)
        {
            _trigger.enabled = enabled;
        }

        if (null != _token)
        {
            _token.interactive = enabled;
        }
    }

    /// <summary>
    /// The trigger follows visibility only when a token exists. Example: setting enabled to false
    /// and then visible to true leaves the trigger enabled while the enabled flag reads false.
    /// </summary>
    private void SetVisible(bool visible)
    {
        _visible = visible;//if no token, there is no visible state, but impl can do additional startup
        if (null != _token)
        {
            _token.visible = visible;
            if (null != _trigger)
            {
                _trigger.enabled = visible;
            }
        }
    }

    /// <summary>
    /// MapContext.DestroyInteractiveObject will not destroy a wrapper with this flag set.
    /// </summary>
    private void SetShouldSerialize(bool serialize)
    {
        _shouldSerialize = serialize;

        if (null != _trigger)
        {
            _trigger.shouldSerialize = serialize;
        }

        if (null != _token)
        {
            _token.shouldSerialize = serialize;
        }

        if (null != _mapEntity)
        {
            _mapEntity.shouldSerialize = serialize;
        }
    }

    /// <summary>
    /// For a token or trigger source, the outer map entity is looked up and its other link is
    /// copied; any other entity type leaves all three parts null. When both a token and a trigger
    /// exist, SetVisible first copies the token's visibility into the trigger, so the enabled value
    /// read next equals it. A hidden token therefore gives a disabled wrapper.
    /// </summary>
    private void InitByEntity(Entity source)
    {
        if (source is Token)
        {
            _token = source as Token;
            _mapEntity = _ctx.entities.GetOutterEntity<MapEntity>(_token);
            if (null != _mapEntity)
            {
                _trigger = _mapEntity.childTrigger;
            }
        }
        else if (source is Trigger)
        {
            _trigger = source as Trigger;
            _mapEntity = _ctx.entities.GetOutterEntity<MapEntity>(_trigger);
            if (null != _mapEntity)
            {
                _token = _mapEntity.childToken;
            }
        }
        else if (source is MapEntity)
        {
            _mapEntity = source as MapEntity;
            _token = _mapEntity.childToken;
            _trigger = _mapEntity.childTrigger;
        }

        SetVisible( token != null ? token.visible : true );
        SetEnabled( trigger != null ? trigger.enabled : true );
    }

    /// <summary>
    /// Expects a token and a map entity. It returns early when the token has no game object or view
    /// controller. The icon parameter is applied before the state switch, and a state without a
    /// case leaves the view unchanged.
    /// </summary>
    public void UpdateVisualState()
    {
        var tokenObject = _token.GetGameObject();
        if (null == tokenObject)
        {
            return;
        }

        var viewController = tokenObject.GetComponent<MapEntityViewController>();
        if (null == viewController)
        {
            return;
        }

        MapEntityVisualState state = _mapEntity.GetVisualState(_ctx);

        viewController.SetIconParameter(_mapEntity.GetIconParameter(_ctx));
        switch (state)
        {
            case MapEntityVisualState.UnActive:
            {
                viewController.SwitchState("idle");
                break;
            }
            case MapEntityVisualState.Common:
            {
                viewController.SwitchState("cidle");
                break;
            }
            case MapEntityVisualState.SemiAttractive:
            {
                viewController.SwitchState("saidle");
                break;
            }
            case MapEntityVisualState.Attractive:
            case MapEntityVisualState.Highlighted:
            {
                viewController.SwitchState("aidle");
                break;
            }
            case MapEntityVisualState.DoubleAttractive:
            {
                viewController.SwitchState("easy");
                break;
            }
        }
    }
}
