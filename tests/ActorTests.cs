/*
 * Checks that an Animation component built from inline XML passes two events to
 * ApplyAnimationEventHandler's OnApplyAnimation subscribers in time order: the APPLY event defined
 * in the clip and an event added in code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class ActorTests : TempContentTests
{
    [Fact]
    public void AMeleeClipsApplyEventAndAnAddedEventReachTheHandlerAtTheirTimes()
    {
        // The hit of a melee swing is applied on the clip's APPLY event (ActorActionHit through
        // ActorActionPlayAnimationWithCallBack); a shake is added by code as ShakeAnimationHandler does.
        GameObject model = Instantiate("Prefabs/Entities/Dungeons/Characters/Knight", @"
<object name=""Knight"">
  <component type=""Animation"">
    <clip name=""attack1"" length=""0.8""> <event time=""0.4"" function=""OnAnimationEvent"" string=""APPLY:attack1"" /> </clip>
  </component>
  <component type=""ApplyAnimationEventHandler"" />
</object>");
        var handler = model.GetComponent<ApplyAnimationEventHandler>();
        var shake = new AnimationEventHandler.EventParameters { type = AnimationEventHandler.AnimEventType.SHAKE, animationName = "attack1", time = 0.6f };
        handler.AddEvents(new[] { shake });
        var received = new List<AnimationEventHandler.EventParameters>();
        handler.OnApplyAnimation += e => received.Add(e);

        model.animation.Play("attack1");
        // Ten fixed frames stay short of the APPLY event at 0.4 s into the clip and fifteen pass
        // it; twenty-five pass the added shake at 0.6 s as well.
        EngineLoop.RunFrames(10);
        Assert.Empty(received);
        EngineLoop.RunFrames(5);
        Assert.Single(received);
        Assert.True(received[0].IsNecessaryApplyEvent("attack1"));
        EngineLoop.RunFrames(10);
        Assert.Equal(2, received.Count);
        Assert.Equal(shake, received[1]);
    }
}
