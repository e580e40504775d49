/*
 * Shows a queued tip window for each completed achievement in one context, both those already
 * recorded when the process starts and any completed while it runs. The map and UI subclasses
 * differ only in the App they take from their context and the AchievementContext they pass to the
 * base. Start queues a tip for each stored entry, marks it shown and saves core data, then keeps
 * listening to the social handler's completion event until Release detaches the handler.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapAchievementsWindowController : AchievementsWindowController
{
    public MapAchievementsWindowController(MapContext ctx) : base(ctx.app, AchievementContext.MAP)
    {
    }
}

public class UIAchievementsWindowController : AchievementsWindowController
{
    public UIAchievementsWindowController(UIContext ctx) : base(ctx.app, AchievementContext.UI)
    {
    }
}

public abstract class AchievementsWindowController : GameProcess
{
    /// <summary>
    /// Selects which stored completions are fetched in Start; fixed by the subclass constructor.
    /// </summary>
    private AchievementContext _context;
    private App _app;
    
    public AchievementsWindowController(App app, AchievementContext context)
    {
        _context = context;
        _app = app;
    }

    override public void Start()
    {
        base.Start();
        List<AchievementGCData> lst = _app.socialHandler.GetCompletedAchievementsForContext(_context);
        // Have to add delegate anyway, so not to miss messages from osn
        _app.socialHandler.events.OnAchievementCompleted += OnAchievementCompleted;

        // The event handler is already attached at this point, so returning on an empty list still
        // leaves live completions handled.
        if (0 >= lst.Count) return;
        int i = 0;
        foreach (AchievementGCData achData in lst)
        {
            AchievementGCRef value = achData.GetReference();
            // DESTROY_BY_TOUCH makes each tip close on a tap; tips are queued, so several
            // achievements appear one after another, not together.
            ShowTipAction.Profile tipProfile = new ShowTipAction.Profile(_app.uiCamera, ShowTipAction.Profile.Behaviour.DESTROY_BY_TOUCH);
            tipProfile.title = value.name;
            tipProfile.description = value.description;
            tipProfile.portraitTexturePath = App.uiTexturesPath + "Achievements/" + value.texture;
            _app.tipWindowQueue.AddProfileToQueue(tipProfile, null);
            i += 1;
            // i has just been incremented, so lst[i - 1] is the same entry as achData: on the
            // first pass i becomes 1 and index 0 is read.
            AchievementGCData data = lst[i - 1];
            data.shown = true;
            // Saving after each entry stores the shown flag, so a saved entry is not marked
            // unshown after a restart.
            _app.Save(SaveManager.SaveType.Core);
            UnityEngine.Debug.Log("Ach " + data.refId + " shown");
        }
    }

    private void OnAchievementCompleted(AchievementGCData achivmentData)
    {
        AchievementGCRef value = achivmentData.GetReference();
        ShowTipAction.Profile tipProfile = new ShowTipAction.Profile(_app.uiCamera, ShowTipAction.Profile.Behaviour.DESTROY_BY_TOUCH);
        tipProfile.title = value.name;
        tipProfile.description = value.description;
        tipProfile.portraitTexturePath = App.uiTexturesPath + "Achievements/" + value.texture;
        _app.tipWindowQueue.AddProfileToQueue(tipProfile, null);
        // Marked shown and saved like the entries handled in Start.
        achivmentData.shown = true;
        _app.Save(SaveManager.SaveType.Core);
    }

    protected override void Release()
    {
        base.Release();
        // Detaching here stops a released controller from queueing tips or saving when later
        // completions arrive.
        _app.socialHandler.events.OnAchievementCompleted -= OnAchievementCompleted;
    }
}
