using System;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The heroes, skills, inventory, crafting and fusing screens, booted as the Player boots it on a
/// save past the tutorial that opens on a UI screen.
/// </summary>
public class HeroesAndItemsTests : SaveTests
{
    const string Items = "UICamera/ItemsScreen(Clone)";
    const string Row = Items + "/ItemsList/ScrollList/ItemStoreElement(Clone)";

    /// <summary>A save past the tutorial that opens on the UI screen, changed further.</summary>
    static Func<string, string> OnScreen(string screen, Func<string, string> change)
    {
        return save => change(PastTheTutorial(save)
            .Replace("<firstContext>MAP</firstContext>", "<firstContext>UI</firstContext><firstUIContextScreen>" + screen + "</firstUIContextScreen>"));
    }

    /// <summary>The entities put in the save's core, after its own.</summary>
    static Func<string, string> With(string entities)
    {
        return save => save.Replace("</entitiesCore>", entities + "</entitiesCore>");
    }

    static string Item(string id, string owner, string slot)
    {
        return "<Entity xsi:type=\"Item\"><id>" + id + "</id><upgrade>0</upgrade><refId>" + id + "</refId><ownerId>" + owner
            + "</ownerId><isNew>false</isNew><slot>" + slot + "</slot></Entity>";
    }

    static Hero Warrior
    {
        get { return App.Instance().coreCtx.GetHeroById("Warrior"); }
    }

    [Fact]
    public void AFinishedTrainingLevelsTheHeroUp()
    {
        // The Warrior has gained his level's XP and waits for his training; the coins pay for it.
        BootOn(OnScreen("Heroes", save => save.Replace("<training>UNDEF</training>", "<training>NEED</training>")
            .Replace("<soft>0</soft>", "<soft>50</soft>")), 400);
        HeroesGridItem cell = App.Instance().uiCtx.GetScreen<HeroesGridScreen>().screenPrefab.GetComponent<HeroesGrid>().FindItem(Warrior);

        Assert.True(cell.gui.rightButton.uiButton.SimulatePress());
        EngineLoop.RunFrames(30);
        Press("UICamera/HeroTrainDialog(Clone)/TrainButton");
        Assert.Equal(Hero.TrainingState.UNDER, Warrior.training);
        Assert.Equal(0, App.Instance().coreCtx.player.soft);

        // The training's hour passes on the time server's clock.
        App.Instance().globalTimers.SpeedupTimer(Warrior.trainingTimerId, TimeSpan.FromHours(1), true);
        Assert.True(RunUntil(() => GameObject.Find("UICamera/HeroLevelUpDialog(Clone)") != null, 60));
        Press("UICamera/HeroLevelUpDialog(Clone)/CollectButton");

        Assert.Equal(2, Warrior.level);
        Assert.Equal(Hero.TrainingState.UNDEF, Warrior.training);
        Assert.Equal(2, App.Instance().coreCtx.partyLevel);
        Assert.Contains("<level>2</level>", SaveText);
    }

    [Fact]
    public void ASkillUpgradeSpendsAPointAndAResetGivesThePointsBack()
    {
        // A level-2 Warrior has one point left to spend.
        BootOn(OnScreen("Skills", save => save.Replace("<level>1</level>", "<level>2</level>")), 400);
        SkillsTreeCalculator calculator = new SkillsTreeCalculator(Warrior);
        Assert.Equal(1, calculator.GetCurAvailablePoints(App.Instance().coreCtx));

        Press("UICamera/SkillsTreeScreen(Clone)/UpgradePlate/UpgradeButton");
        Assert.Equal(2, (int)Warrior.spentSkillPoints);
        Assert.Equal(0, new SkillsTreeCalculator(Warrior).GetCurAvailablePoints(App.Instance().coreCtx));
        Assert.Contains("Warrior_Taunt_2", Warrior.abilities_v2);

        // The reset costs a gem a level.
        GWalletHelper.AddCurrency(1, "CREDIT_IN_GAME_AWARD", "test");
        Press("UICamera/SkillsTreeScreen(Clone)/ResetButton");
        Press("UICamera/StandardDialog(Clone)/Buttons/CustomButton(Clone)");
        Assert.Equal(1, (int)Warrior.spentSkillPoints);
        Assert.Equal(1, new SkillsTreeCalculator(Warrior).GetCurAvailablePoints(App.Instance().coreCtx));
        Assert.Equal(0, GWalletHelper.GetBalance());
    }

    [Fact]
    public void ASalePaysTheItemsPrice()
    {
        BootOn(OnScreen("Inventory", With(Item("sword_1", "", "INVENTORY"))), 400);

        Press(Row + "/Buttons/Top/CustomButton(Clone)");
        Press("UICamera/StandardDialog(Clone)/Buttons/CustomButton(Clone)");

        // A third of its store price of 300 coins, rounded up.
        Assert.Equal(100, App.Instance().coreCtx.player.soft);
        Assert.Null(App.Instance().coreCtx.GetItemByID("sword_1"));
        Assert.DoesNotContain("<refId>sword_1</refId>", SaveText);
    }

    [Fact]
    public void AnUpgradeWithTooLittleCurrencyIsRefused()
    {
        BootOn(OnScreen("Inventory", With(Item("sword_1", "", "INVENTORY"))), 400);
        Item sword = App.Instance().coreCtx.GetItemByID("sword_1");

        Press(Row + "/Buttons/Middle/CustomButton(Clone)");
        // No coins for the soft upgrade, no gems for the hard one (with its iron).
        Press("UICamera/CraftingDialog(Clone)/Bottom/SoftButton");
        Press("UICamera/CraftingDialog(Clone)/Bottom/HardButton");

        Assert.Equal(0, (int)sword.upgrade);
        Assert.Equal(0, App.Instance().coreCtx.player.soft);
        Assert.Equal(0, App.Instance().coreCtx.player.GetCurrency("currency_iron"));
        Assert.Null(GameObject.Find("UICamera/CraftingDialog(Clone)/UpgradeResult"));
    }

    [Fact]
    public void FusedItemsAddTheirXpToTheRunicItem()
    {
        // The Ranger wears the runic bow; two items and the runes to fuse them lie in the inventory.
        BootOn(OnScreen("Inventory", save => With(
            "<Entity xsi:type=\"Hero\"><id>Ranger</id><refId>Ranger</refId><bonusSkillPoints>0</bonusSkillPoints><spentSkillPoints>1</spentSkillPoints>"
            + "<deltaXp>0</deltaXp><abilities /><abilities_v2><string>Ranger_Volley_1</string></abilities_v2><training>UNDEF</training>"
            + "<slot>-2</slot><level>1</level><trainingTimerId>Ranger_hero_training</trainingTimerId></Entity>"
            + "<Entity xsi:type=\"RunicItem\"><id>runic</id><upgrade>0</upgrade><rarity>0</rarity><deltaXp>0</deltaXp><refId>runic_bow</refId>"
            + "<ownerId>Ranger</ownerId><isNew>false</isNew><slot>BOTH_HANDS</slot></Entity>"
            + Item("sword_1", "", "INVENTORY") + Item("bow_0", "", "INVENTORY"))(save)
            .Replace("<currencies />", "<currencies><Currency><refId>currency_rune</refId><amount>5</amount></Currency></currencies>")), 400);
        CoreContext core = App.Instance().coreCtx;
        App.Instance().uiCtx.currentHero = core.GetHeroById("Ranger");
        EngineLoop.RunFrames(30);

        // Her bow's slot shows the runic bow in the preview, whose button opens the fusing.
        Press(Items + "/Slots/MainHandSlot");
        Press(Items + "/Slots/ItemPreview/PreviewElements/Buttons/ButtonPlaceholder/CustomButton(Clone)");
        const string Fusing = "UICamera/FusingScreen(Clone)";
        Press(Fusing + "/ItemsList/ScrollList/ItemStoreElement(Clone)/Buttons/Bottom/CustomButton(Clone)");
        Press(Fusing + "/ItemsList/ScrollList/ItemStoreElement(Clone)/Buttons/Bottom/CustomButton(Clone)");
        Press(Fusing + "/Lab/ItemsToFuse/FuseButton");

        // 10 XP each: the first upgrade step takes 10, the next one holds the other 10.
        RunicItem runic = core.runicItems.Get()[0];
        Assert.Equal(1, (int)runic.upgrade);
        Assert.Equal(10, (int)runic.deltaXp);
        Assert.Equal(3, core.player.GetCurrency("currency_rune"));
        Assert.Empty(core.items.Get());
        Assert.Contains("<upgrade>1</upgrade>", SaveText);
    }

    [Fact]
    public void TheInfoOfAnEventsHeroShowsHisSkillsAndThenHisPacksWithNoBuying()
    {
        BootOn(OnScreen("Heroes", save => save), 400);
        HeroesGrid grid = App.Instance().uiCtx.GetScreen<HeroesGridScreen>().screenPrefab.GetComponent<HeroesGrid>();
        HeroesGridItem mage = grid.Items.Find(i => i.heroRef.id == "Mage");

        Assert.True(mage.gui.rightButton.uiButton.SimulatePress());
        EngineLoop.RunFrames(30);
        Assert.Equal("Skills", App.Instance().uiCtx.currentScreen.Name());
        Assert.Equal("Mage", App.Instance().uiCtx.GetScreen<SkillsTreeScreen>().heroToShow.refId);

        Press("UICamera/TopBar(Clone)/BackButton");
        Assert.Equal("Packs", App.Instance().uiCtx.currentScreen.Name());
        Assert.Equal("Mage", GameObject.Find("UICamera/HeroPackScreen(Clone)/HeroName").GetComponent<SpriteText>().Text);
        Assert.Null(GameObject.Find("UICamera/HeroPackScreen(Clone)/Packs/HeroPackPlate(Clone)/BuyButton"));
    }

    [Fact]
    public void ThePartyLevelUpsRewardIsGivenOnceWhenTheBackKeyFollowsItsCloseButton()
    {
        // The heroes are at level 2, one party level-up step when each level is one.
        BootOn(OnScreen("Heroes", save => save.Replace("<level>1</level>", "<level>2</level>")), 400);
        App.Instance().conf.player.levelUpHeroStatesEachLevel = 2;
        Assert.True(RunUntil(() => GameObject.Find("UICamera/PartyLevelUpDialog(Clone)") != null, 300));
        EngineLoop.RunFrames(120);
        int gems = GWalletHelper.GetBalance();

        Assert.True(GameObject.Find("UICamera/PartyLevelUpDialog(Clone)/Content/CloseButton").GetComponent<ControlBase>().SimulatePress());
        EngineLoop.RunFrame();
        Input.ReleaseKey(KeyCode.Escape);
        EngineLoop.RunFrames(60);

        Assert.Equal(gems + 1, GWalletHelper.GetBalance());
    }
}
