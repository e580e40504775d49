using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The tutorial's stages after the first battle, each booted on the save the stage before leaves.
/// </summary>
public class TutorialTests : SaveTests
{
    static bool Shows(string text)
    {
        foreach (SpriteText label in UnityEngine.Object.FindObjectsOfType(typeof(SpriteText)))
        {
            if (label.gameObject.activeInHierarchy && label.Text == text) return true;
        }
        return false;
    }

    [Fact]
    public void Stage2sBackButtonMovesToStage3()
    {
        BootOn(AfterStage(Tutorial.Stage.STAGE_1_DUNGEON), 300);
        Assert.True(Shows("Ranger"));

        Press("UICamera/TopBar(Clone)/BackButton");

        Assert.Equal(Tutorial.Stage.STAGE_3_MAP, App.Instance().coreCtx.tutorial.stage);
        Assert.True(RunUntil(() => App.Instance().mapCtx.started, 300));
    }

    /// <summary>
    /// Plays stage 4 up to the boss-fighter's aimed ability and drops its button on the point.
    /// </summary>
    void DropTheBossFightersAbility(Func<Vector2> point)
    {
        BootOn(AfterStage(Tutorial.Stage.STAGE_3_MAP), 5);
        Assert.True(RunUntil(() => Shows("Lead the attack"), 1500));
        Tap("warrior(Clone)");
        Tap("goblin(Clone)");
        // The boss fighter's and the boss's words, each closed by a tap.
        foreach (string speaker in new[] { "Mage", "Fire Lord" })
        {
            Assert.True(RunUntil(() => Shows(speaker), 2000));
            // The tip takes taps once it has rolled in.
            EngineLoop.RunFrames(30);
            Press("UICamera/TipWindowPortrait(Clone)/Panel/ContinueButton");
        }
        Assert.True(RunUntil(() => Shows("Aim the spell"), 300));

        var button = GameObject.Find("UICamera/CombatUI(Clone)/AbilitiesAnchor/AbilityButton(Clone)/Button").GetComponent<ControlBase>();
        Assert.True(button.SimulateDrop(point()));
        EngineLoop.RunFrames(30);
    }

    static Vector2 Boss()
    {
        return ScreenListing.ScreenPoint(GameObject.Find("firelord(Clone)").GetComponent<Collider>()).Value;
    }

    [Fact]
    public void TheBossFightersAbilityDroppedNearTheBossPassesTheTutorialsCheck()
    {
        DropTheBossFightersAbility(Boss);

        Assert.False(Shows("Aim the spell"));
        // The fight goes on to the boss's end and the boss fighter's last words.
        Assert.True(RunUntil(() => Shows("The fire lord is beaten. Let's go through the portal! Tap to continue."), 3000));
    }

    [Fact]
    public void TheBossFightersAbilityDroppedFarFromTheBossDoesNot()
    {
        DropTheBossFightersAbility(() => Boss() + new Vector2(-400f, -300f));

        EngineLoop.RunFrames(300);
        Assert.True(Shows("Aim the spell"));
    }
}
