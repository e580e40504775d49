/*
 * Forwards default animation events to OnApplyAnimation, which is cleared when the component is
 * destroyed.
 */
using System;

public class ApplyAnimationEventHandler : AnimationEventHandler
{
    public Action<EventParameters> OnApplyAnimation;

    protected override void DefaultOnAnimationEvent(EventParameters eventParameters)
    {
        LangUtils.InvokeEvent(OnApplyAnimation, eventParameters);
    }

    void OnDestroy()
    {
        OnApplyAnimation = null;
    }
}
