using System;

/// <summary>
/// The standard in and out animations of a dialog: a background curve and a content curve,
/// played in real time (the dialog queue stops game time) with the UI input blocked meanwhile.
/// </summary>
public static class UIActionUtils
{
    /// <summary>
    /// Resets both curves to their start and plays the background in, then the content; the
    /// handler (if any) runs when both have finished and the input is free again.
    /// </summary>
    public static void StartDialogAnimationIn(UIAnimationCurves background, UIAnimationCurves content, Action onFinish = null)
    {
        background.CollectElements();
        content.CollectElements();

        background.SetRelativeTime(0.0f);
        content.SetRelativeTime(0.0f);

        ActionSequence actionSequence = new ActionSequence();
        actionSequence.Add(new Action_CallCompleteOnTerminate(delegate { UIManager.instance.blockInput = true; }));
        actionSequence.Add(new Action_RealtimeCurves(background));
        actionSequence.Add(new Action_RealtimeCurves(content));
        actionSequence.Add(new Action_CallCompleteOnTerminate(delegate { UIManager.instance.blockInput = false; }));
        actionSequence.Add(new Action_CallCompleteOnTerminate(delegate { LangUtils.InvokeEvent(onFinish); }));
        actionSequence.Start();
    }

    /// <summary>
    /// Plays the content out at once and the background out after 0.25 s, both backwards; the
    /// handler (usually the real close) runs when both have finished and the input is free again.
    /// </summary>
    public static void StartDialogAnimationOut(UIAnimationCurves background, UIAnimationCurves content, Action onFinish)
    {
        ActionSequence actionSequence = new ActionSequence();
        actionSequence.Add(new Action_CallCompleteOnTerminate(delegate { UIManager.instance.blockInput = true; }));
        actionSequence.Add(new ActionAccord(
                               new ActionSequence(
                                   new ActionDelayRealtimeSec(0.25f),
                                   new Action_RealtimeCurves(background, -1)
                               ),
                               new Action_RealtimeCurves(content, -1)
                           ));
        actionSequence.Add(new Action_CallCompleteOnTerminate(delegate { UIManager.instance.blockInput = false; }));
        actionSequence.Add(new Action_CallCompleteOnTerminate(delegate { LangUtils.InvokeEvent(onFinish); }));
        actionSequence.Start();
    }
}
