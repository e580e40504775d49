/*
 * Boots the game on edited save texts, enters a battle from the map and drives it through presses,
 * taps and frame runs. It then checks the win/lose dialog, the wallet and the save XML. Each test
 * starts with EnterTheBattleOf, which returns the DungeonContext once heroes are listed.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Battles entered from the map's mission dialogs, on a save past the tutorial (the Warrior alone, or with the Ranger):
/// the regular battle of the encounter, the gnoll chief's boss battle of the city.
/// </summary>
public class BattleFromMapTests : SaveTests
{
    /// <summary>
    /// Scene path of the win/lose dialog; the paths of its buttons and labels are built by
    /// appending to it.
    /// </summary>
    const string WinLose = "UICamera/WinLoseDialog(Clone)";

    /// <summary>The same, with the Ranger in the party's second slot.</summary>
    static string PastTheTutorialWithTheRanger(string save)
    {
        // Inserts a level 1 Ranger hero entity just before the closing entitiesCore tag of the
        // BonusTaken save; if that tag is absent, Replace leaves the text unchanged.
        return BonusTaken(save).Replace("</entitiesCore>", @"<Entity xsi:type=""Hero"">
    <id>Ranger</id>
    <refId>Ranger</refId>
    <abilities_v2><string>Ranger_Volley_1</string></abilities_v2>
    <training>UNDEF</training>
    <slot>-2</slot>
    <level>1</level>
    <trainingTimerId>Ranger_hero_training</trainingTimerId>
  </Entity>
</entitiesCore>");
    }

    /// <summary>Boots on the map, taps the token and starts its mission's battle; runs until the fight is on.</summary>
    DungeonContext EnterTheBattleOf(string token)
    {
        return EnterTheBattleOf(token, BonusTaken);
    }

    DungeonContext EnterTheBattleOf(string token, Func<string, string> save)
    {
        BootOn(save, 600);
        Tap(token);
        EngineLoop.RunFrames(150);
        Press("UICamera/DifficultySelectionDialog(Clone)/StartButton");
        Press("UICamera/BattleStartDialog(Clone)/StartButton");
        DungeonContext dungeon = App.Instance().dungeonCtx;
        // Waits until the dungeon reports done and at least one hero is listed, so callers can act
        // on heroes at once; the test fails if the limit of 600 passes first.
        Assert.True(RunUntil(() => dungeon.isDone && 0 < dungeon.processes.Get<ActorsResolver>().allHeroes.Count, 600));
        return dungeon;
    }

    static WinLoseDialog TheWinLoseDialog()
    {
        GameObject dialog = GameObject.Find(WinLose);
        return dialog == null ? null : dialog.GetComponent<WinLoseDialog>();
    }

    [Fact]
    public void AWonBattleSavesItsRewardAndTheMissionsStars()
    {
        EnterTheBattleOf("Map_encounter(Clone)");

        // Allows up to 3000 for the fight to end and the dialog to appear.
        Assert.True(RunUntil(() => TheWinLoseDialog() != null, 3000));
        Assert.True(TheWinLoseDialog().victory);

        // The battle's soft reward, its 120 XP filling the Warrior's level (he needs training now),
        // and its mission completed (its stars).
        Assert.Contains("<soft>60</soft>", SaveText);
        Assert.Contains("<training>NEED</training>", SaveText);
        // The \s* lets any whitespace sit between the mission's XML elements; Easy is what the
        // start button gave, since no difficulty was picked before pressing it.
        Assert.Matches(@"<Id>mission_encounter_1</Id>\s*<StarsUnlockedManually>false</StarsUnlockedManually>\s*<MaxDifficultyCompleted>Easy</MaxDifficultyCompleted>", SaveText);

        Assert.True(RunUntil(() => GameObject.Find(WinLose + "/CloseButton") != null, 300));
        Press(WinLose + "/CloseButton");
        Assert.True(RunUntil(() => App.Instance().mapCtx.started, 300));
    }

    [Fact]
    public void ALostBattleOffersThePartyReviveAtItsPriceAndRefusesItForWantOfGems()
    {
        DungeonContext dungeon = EnterTheBattleOf("city_1");

        // The gnoll chief beats the Warrior alone.
        Assert.True(RunUntil(() => TheWinLoseDialog() != null, 2000));
        Assert.False(TheWinLoseDialog().victory);
        // The boss battle's party revive costs 10 hard currency, and the dialog's price label
        // shows the same number.
        Assert.Equal(10, dungeon.GetPartyReviveHardPriceForCurrentBattle());
        Assert.Equal("10", GameObject.Find(WinLose + "/ReviveNow/Price").GetComponent<SpriteText>().Text);

        // Leaves exactly 9 gems, one short of the price: with a balance of 50, this subtracts 41.
        GWalletHelper.SubtractCurrency(GWalletHelper.GetBalance() - 9, "TEST", "nine gems left");
        Press(WinLose + "/ReviveNow");

        // The balance still at 9, the dialog still up, no heroes and no resurrect flag together
        // show that the revive was refused without any charge.
        Assert.Equal(9, GWalletHelper.GetBalance());
        Assert.NotNull(TheWinLoseDialog());
        Assert.Empty(dungeon.processes.Get<ActorsResolver>().allHeroes);
        Assert.False(dungeon.processes.Get<DungeonEventsResolver>().isRessurect);
    }

    [Fact]
    public void RetreatFromThePauseMenuReturnsToTheMapWithTheBattleLost()
    {
        EnterTheBattleOf("Map_encounter(Clone)");

        Press("UICamera/CombatUI(Clone)/PauseButton");
        Press("UICamera/PauseMenu(Clone)/RetreatButton");
        // The stay-or-leave dialog: "Leave Now" is its first button.
        Press("UICamera/StandardDialog(Clone)/Buttons/CustomButton(Clone)");

        Assert.True(RunUntil(() => App.Instance().mapCtx.started, 300));
        // The retreat is stored as a loss at the head of the packed per-village losses, and the
        // mission stays Uncompleted.
        Assert.Contains("<perVillageLosesPacked>1,", SaveText);
        Assert.Matches(@"<Id>mission_encounter_1</Id>\s*<StarsUnlockedManually>false</StarsUnlockedManually>\s*<MaxDifficultyCompleted>Uncompleted</MaxDifficultyCompleted>", SaveText);
    }

    [Fact]
    public void ALootTokenTouchedInTheTransitionIsCollected()
    {
        DungeonContext dungeon = EnterTheBattleOf("Map_encounter(Clone)");
        DungeonLootResolver loot = dungeon.processes.Get<DungeonLootResolver>();

        // The corridor's treasure (a bag of coins): counted only when it is touched.
        Func<DungeonLoot> treasure = () => loot.filter_allLoot.Get().FirstOrDefault(l => l.canBeLost && DungeonLoot.LootType.SOFT == l.type
            && ScreenListing.ScreenPoint(dungeon.filter_allTokens.Get().First(t => t.outterEntityId == l.id).GetCollider()).HasValue);
        // The filter needs the token's collider to project onto the screen, so this waits, up to
        // 2000, until the party brings such a bag into view.
        Assert.True(RunUntil(() => treasure() != null, 2000));
        DungeonLoot bag = treasure();
        Token token = dungeon.filter_allTokens.Get().First(t => t.outterEntityId == bag.id);
        int soft = dungeon.processes.Get<DungeonStatisticsResolver>().GetSoftReward();

        // Touches at the token's screen point for one frame, then releases and runs another frame.
        Input.BeginTouch(0, ScreenListing.ScreenPoint(token.GetCollider()).Value);
        EngineLoop.RunFrame();
        Input.EndTouch(0);
        EngineLoop.RunFrame();

        // For example, a soft reward of 40 and a bag of 25 must read 65; the bag and its token
        // both leave their lists.
        Assert.Equal(soft + bag.amount, dungeon.processes.Get<DungeonStatisticsResolver>().GetSoftReward());
        Assert.DoesNotContain(bag, loot.filter_allLoot.Get());
        Assert.DoesNotContain(token, dungeon.filter_allTokens.Get());
    }

    [Fact]
    public void AFallenHeroIsRevivedFromTheHudForItsPrice()
    {
        DungeonContext dungeon = EnterTheBattleOf("Map_encounter(Clone)", PastTheTutorialWithTheRanger);
        ActorsResolver actors = dungeon.processes.Get<ActorsResolver>();
        // Sets the wallet to exactly 13 gems, whatever the boot left, so the revive's charge can
        // be read off directly.
        GWalletHelper.AddCurrency(13 - GWalletHelper.GetBalance(), "TEST", "thirteen gems");

        actors.KillActor(actors.ActorByRefId("Warrior"));
        EngineLoop.RunFrames(30);
        Press("UICamera/CombatUI(Clone)/HeroReviveButtons/Hero1");
        Assert.Equal("5", GameObject.Find("UICamera/HeroReviveDialog(Clone)/ReviveButton/Price").GetComponent<SpriteText>().Text);
        Press("UICamera/HeroReviveDialog(Clone)/ReviveButton");

        // 13 minus the shown price of 5 leaves 8, and the dialog closes after the purchase.
        Assert.Equal(8, GWalletHelper.GetBalance());
        Assert.Null(GameObject.Find("UICamera/HeroReviveDialog(Clone)"));
        // He comes up with his revive's stun, then fights again.
        Assert.True(RunUntil(() => actors.ActorByRefId("Warrior") != null && !actors.ActorByRefId("Warrior").GetState().invisibleForAggroList, 150));
        // A second revive in the same battle would now cost 10, double the 5 just paid.
        Assert.Equal(10, dungeon.GetHeroReviveHardPriceForCurrentBattle());
    }

    [Fact]
    public void TheBackKeyUnderTheLoseDialogsLeaveConfirmationLeavesTheLoseDialogUp()
    {
        EnterTheBattleOf("city_1");
        Assert.True(RunUntil(() => TheWinLoseDialog() != null, 2000));
        EngineLoop.RunFrames(300);

        Press(WinLose + "/LeftBtn");
        Assert.NotNull(GameObject.Find("UICamera/StandardDialog(Clone)"));
        // Releasing Escape while the confirmation is up should close only the confirmation: the
        // lose dialog stays and the map is not started.
        Input.ReleaseKey(KeyCode.Escape);
        EngineLoop.RunFrames(60);

        Assert.NotNull(TheWinLoseDialog());
        Assert.False(App.Instance().mapCtx.started);
    }
}
