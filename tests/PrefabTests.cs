/*
 * Writes prefab descriptions into the temporary content folder of TempContentTests and loads them
 * through Resources the way the game loads prefabs. The tests then check the game's components
 * running on them: UI buttons calling the handlers their fields name, and an actor view timing and
 * playing the clips its Animation component lists. Because the engine rethrows exceptions from
 * game code, a handler or view that throws fails the test.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class PrefabTests : TempContentTests
{
    [Fact]
    public void TheAboutDialogsSecretButtonsCallTheHandlersTheyName()
    {
        // The root's first script is the Freezer, so the buttons name the dialog's component.
        GameObject dialog = Instantiate("Prefabs/UI/Dialogs/AboutDialog", @"
<object name=""AboutDialog"">
  <component type=""Freezer"" />
  <component type=""AboutDialog""> <field name=""closeButton"" ref=""CloseButton"" /> </component>
  <object name=""CloseButton""> <component type=""UIButton"" /> <component type=""ButtonProcessor"" /> </object>
  <object name=""SecretButton1"">
    <component type=""UIButton"">
      <field name=""scriptWithMethodToInvoke"" ref="""" component=""AboutDialog"" />
      <field name=""methodToInvoke"" value=""OnSecretButton1Tap"" />
    </component>
    <component type=""ButtonProcessor"" />
  </object>
  <object name=""SecretButton2"">
    <component type=""UIButton"">
      <field name=""scriptWithMethodToInvoke"" ref="""" component=""AboutDialog"" />
      <field name=""methodToInvoke"" value=""OnSecretButton2Tap"" />
    </component>
    <component type=""ButtonProcessor"" />
  </object>
</object>");

        // A press tints each button through its material before the tap calls the handler.
        foreach (string button in new[] { "SecretButton1", "SecretButton1", "SecretButton2" })
        {
            // The assertion requires each simulated press to be accepted by the button.
            Assert.True(dialog.transform.Find(button).GetComponent<UIButton>().SimulatePress());
            // A frame between presses lets each tap reach its handler before the next press.
            EngineLoop.RunFrame();
        }

        // Two taps on button 1, then one on button 2: (0 + 1 + 1) * 3.
        FieldInfo secret = typeof(AboutDialog).GetField("_secret", BindingFlags.Instance | BindingFlags.NonPublic);
        // The private field is read by reflection, since the dialog does not expose it.
        Assert.Equal(6, secret.GetValue(dialog.GetComponent<AboutDialog>()));
    }

    [Fact]
    public void AModelPlaysTheClipsItsPrefabGives()
    {
        GameObject model = Instantiate("Prefabs/Entities/Dungeons/Characters/Knight", @"
<object name=""Knight"">
  <component type=""Animation"">
    <clip name=""idle1"" length=""1"" wrapMode=""Loop"" />
    <clip name=""attack1"" length=""0.8"" />
  </component>
</object>");
        // The view wraps the instantiated model, with the first argument left null.
        Actor.View view = new Actor.View(null, new Actor(1), model);

        // The attack's hit moment is read from the clip's length (ActorActionHit); idle loops on.
        Assert.Equal(0.8f, view.GetAnimationTime("attack1"));
        view.PlayAnimation(Actor.State.IDLE_ANIMATION_NAME);
        // At 1/30 s a frame, 45 frames are 1.5 s, longer than the 1 s idle clip, so it only stays
        // playing because it loops.
        EngineLoop.RunFrames(45);
        Assert.True(view.IsAnimationPlaying(Actor.State.IDLE_ANIMATION_NAME));
        view.PlayAnimation("attack1");
        // 30 frames are 1 s, past the 0.8 s attack clip, which has no loop mode, so it has
        // stopped.
        EngineLoop.RunFrames(30);
        Assert.False(view.IsAnimationPlaying("attack1"));
    }
}
