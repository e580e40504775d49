using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The tutorial's last stage (the inventory and the upgrade of the reward bow) on a save brought
/// to it, booted as the Player boots it.
/// </summary>
public class TutorialEndTests : SaveTests
{
    const string Screen = "UICamera/ItemsScreen(Clone)";
    const string Crafting = "UICamera/CraftingDialog(Clone)";

    /// <summary>
    /// Equip the first row's item, open its upgrade from the preview, buy the missing reagent, upgrade
    /// with hard currency and tap the result away.
    /// </summary>
    public static readonly string[] Stage5Steps =
    {
        "150:press:" + Screen + "/ItemsList/ScrollList/ItemStoreElement(Clone)/Buttons/Bottom/CustomButton(Clone)",
        "250:press:" + Screen + "/Slots/ItemPreview/PreviewElements/Buttons/ButtonPlaceholder/CustomButton(Clone)",
        "300:press:" + Crafting + "/Bottom/Components/CurrencyView(Clone)/BuyButton",
        "350:press:" + Crafting + "/Bottom/HardButton",
        "510:press:" + Crafting + "/UpgradeOverlayButton",
    };

    /// <summary>
    /// A fresh save given the Ranger as the first battle's end gives her (with her pack's bow) and
    /// the reward bow the second battle's loot gives, then marked as past stage 4.
    /// </summary>
    void WriteStage5Save()
    {
        Boot.Open();
        EngineLoop.RunFrames(30);
        CoreContext core = App.Instance().coreCtx;
        core.tutorial.ChangeCore(core, Tutorial.Stage.STAGE_1_DUNGEON);
        core.AddItemToInventory(core.tutorial.GetCfg().rewardBowID, "Loot", true);
        App.Instance().Save(SaveManager.SaveType.All);

        string folder = Path.Combine(_files, "files");
        string save = File.ReadAllText(Path.Combine(folder, App.saveFileName))
            .Replace("<stage>STAGE_1_DUNGEON</stage>", "<stage>STAGE_4_DUNGEON</stage>")
            .Replace("<stageCompleted>STAGE_UNDEF</stageCompleted>", "<stageCompleted>STAGE_4_DUNGEON</stageCompleted>");
        Assert.Contains("<stageCompleted>STAGE_4_DUNGEON</stageCompleted>", save);
        File.WriteAllText(Path.Combine(folder, App.saveFileName), save);
        foreach (string backup in Directory.GetFiles(folder, App.saveFileName + "_*"))
        {
            File.Delete(backup);
        }
        EngineLoop.Reset();
    }

    [Fact]
    public void Stage5sUpgradeWithHardCurrencyUpgradesTheItemTakesItsPriceAndEndsTheTutorial()
    {
        WriteStage5Save();

        var steps = new InputSteps(Stage5Steps, 900);
        for (int frame = 1; frame <= 900; frame++)
        {
            steps.Do(frame);
            if (frame == 1) Boot.Open();
            else EngineLoop.RunFrame();
        }

        App app = App.Instance();
        Item bow = app.coreCtx.GetItemByID(app.conf.tutorial.rewardBowID);
        Assert.Equal(1, (int)bow.upgrade);
        Assert.Equal("Ranger", bow.ownerId);
        Assert.Equal(ItemSlot.BOTH_HANDS, bow.slot);
        // The stage's 10 gems, less the iron bought (3) and the upgrade (5), plus the tutorial's reward (1).
        Assert.Equal(3, GWalletHelper.GetBalance());
        Assert.Equal(0, app.coreCtx.player.GetCurrency("currency_iron"));
        Assert.False(app.coreCtx.isTutorial);
        Assert.True(app.mapCtx.started);

        string save = File.ReadAllText(Path.Combine(_files, "files", App.saveFileName));
        Assert.DoesNotContain("xsi:type=\"Tutorial\"", save);
        Assert.Contains("<upgrade>1</upgrade>", save);
    }
}
