using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Watches the map hero's token and raises OnHeroEnterAreaTrigger when it walks into an enabled
/// trigger: within the trigger's radius (its location's scale) on the ground plane. It watches only
/// after BeginSpectating; a trigger is raised again only after the hero has left it.
/// </summary>
public class MapTriggersSpectator : GameProcess
{
    public event System.Action<Trigger> OnHeroEnterAreaTrigger;

    private MapContext _ctx;
    private bool _spectating;
    private HashSet<Trigger> _inside = new HashSet<Trigger>();

    public MapTriggersSpectator(MapContext ctx)
    {
        _ctx = ctx;
    }

    public void BeginSpectating()
    {
        if (_spectating)
            return;

        _spectating = true;
        UnityApplication.Instance().OnUpdate += Handle_Update;
    }

    private void Handle_Update()
    {
        Vector2 hero = UnityUtils.CutYAxis(_ctx.heroToken.position);

        // A copy, since a handler may add or remove triggers.
        foreach (Trigger trigger in new List<Trigger>(_ctx.filter_allTriggers.Get()))
        {
            Location location = trigger.GetCfg().location;
            bool inside = trigger.enabled && Vector2.Distance(hero, UnityUtils.CutYAxis(location.position)) <= location.scale;

            if (!inside)
            {
                _inside.Remove(trigger);
            }
            else if (_inside.Add(trigger) && OnHeroEnterAreaTrigger != null)
            {
                OnHeroEnterAreaTrigger(trigger);
            }
        }
    }

    protected override void Release()
    {
        if (_spectating)
            UnityApplication.Instance().OnUpdate -= Handle_Update;
        _spectating = false;
        base.Release();
    }
}
