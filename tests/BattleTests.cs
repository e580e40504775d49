using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The tutorial's first battle on a fresh save, booted as the Player boots it.
/// </summary>
public class BattleTests : SaveTests
{
    /// <summary>The input steps of the README's command that plays the first battle.</summary>
    public static readonly string[] FirstBattleSteps =
    {
        "900:tap:@warrior_intro(Clone)", "910:tap:@goblin(Clone)",
        "1500:drag:@ranger(Clone),@warrior_intro(Clone)",
        "2400:press:UICamera/CombatUI(Clone)/AbilitiesAnchor/AbilityButton(Clone)/Button",
        "2700:press:UICamera/TipWindowPortrait(Clone)/Panel/ContinueButton",
    };

    /// <summary>
    /// Boots and runs to the attack tip of COMBAT_2, where the warrior and the goblin stand held.
    /// </summary>
    static ActorsResolver BootToTheFirstFight(out Actor warrior, out Actor goblin)
    {
        Boot.Open();
        EngineLoop.RunFrames(850);
        var resolver = App.Instance().dungeonCtx.processes.Get<ActorsResolver>();
        warrior = resolver.ActorByRefId("Warrior");
        goblin = resolver.allMonsters[0];
        return resolver;
    }

    [Fact]
    public void TheFirstBattlePlayedWithTheReadmesStepsEndsWonWithTheTutorialAtStage2()
    {
        var steps = new InputSteps(FirstBattleSteps, 3000);
        for (int frame = 1; frame <= 3000; frame++)
        {
            steps.Do(frame);
            if (frame == 1) Boot.Open();
            else EngineLoop.RunFrame();
        }

        Assert.Equal(Tutorial.Stage.STAGE_2_UI, App.Instance().coreCtx.tutorial.stage);
        string save = File.ReadAllText(Path.Combine(_files, "files", App.saveFileName));
        Assert.Contains("<stageCompleted>STAGE_1_DUNGEON</stageCompleted>", save);
        // The battle's 100 XP, shared by the two heroes who ended it.
        Assert.Equal(2, save.Split("<deltaXp>50</deltaXp>").Length - 1);
    }

    [Fact]
    public void AMeleeHitDealsItsDamageAtTheSwingsApplyEvent()
    {
        ActorsResolver resolver = BootToTheFirstFight(out Actor warrior, out Actor goblin);
        App.Instance().dungeonCtx.processes.Get<CombatInputResolver>().SendToAttack(warrior, goblin);
        float hp = goblin.GetState().hp;
        AnimationState swing = warrior.GetView().go.animation["attack1"];

        Assert.True(RunUntil(() => goblin.GetState().hp < hp, 300));
        // The warrior's clip applies the hit at 0.4 s of its 1 s; the fallback would be its end.
        Assert.InRange(swing.time, 0.4f, 0.45f);
        // Against no defence the main and the second damage type each take the warrior's damage.
        Assert.Equal(hp - 2 * warrior.GetState().conf.damage, goblin.GetState().hp);
    }

    [Fact]
    public void AStunnedActorActsAgainAfterTheStun()
    {
        ActorsResolver resolver = BootToTheFirstFight(out Actor warrior, out Actor goblin);
        App.Instance().dungeonCtx.processes.Get<CombatInputResolver>().SendToAttack(warrior, goblin);
        var stun = new ActorStunProfile { type = ActorStunProfile.Type.STUN, rate = 1f, animProfile = new ActorAnimationProfile("stun", 2f) };
        ((AbilityResolver)resolver.abilityResolver).Stun(warrior, stun);
        float hp = goblin.GetState().hp;

        EngineLoop.RunFrames(55);
        Assert.True(warrior.GetView().go.animation.IsPlaying("stun"));
        Assert.False(warrior.GetAutopilot().canCastAbility);
        Assert.Equal(hp, goblin.GetState().hp);
        // Two seconds on, the warrior goes on with its order: it walks up and hits.
        Assert.True(RunUntil(() => goblin.GetState().hp < hp, 300));
    }

    [Fact]
    public void ADeadActorLeavesTheFight()
    {
        ActorsResolver resolver = BootToTheFirstFight(out Actor warrior, out Actor goblin);
        App.Instance().dungeonCtx.processes.Get<CombatInputResolver>().SendToAttack(warrior, goblin);
        GameObject model = goblin.GetView().go;

        Assert.True(RunUntil(() => !goblin.isAlive, 900));
        Assert.DoesNotContain(goblin, resolver.allMonsters);
        Assert.Null(warrior.GetState().target);
        // Its death plays, it sinks under the ground, and its model is gone; the tutorial brings
        // in the second hero.
        Assert.True(RunUntil(() => model == null, 300));
        Assert.DoesNotContain(goblin, resolver.allActors);
        Assert.True(RunUntil(() => resolver.ActorByRefId("Ranger") != null, 300));
    }
}
