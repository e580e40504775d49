using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The store, the boxes and the daily bonus, on a save past the tutorial as a fresh start writes
/// it, booted as the Player boots it.
/// </summary>
public class StoreTests : SaveTests
{
    const string Featured = "UICamera/ItemsScreen(Clone)/FeaturedItem/BuyPlaceholder/CustomButton(Clone)";
    const string FirstRowButton = "UICamera/ItemsScreen(Clone)/ItemsList/ScrollList/ItemStoreElement(Clone)/Buttons/Bottom/CustomButton(Clone)";

    /// <summary>
    /// On the map, with the Ranger's pack bought (as the tutorial buys it, so that the Ranger's bow is
    /// featured) and that many gems, opens the store from the map.
    /// </summary>
    static void OpenTheStoreWithGems(int gems)
    {
        Assert.True(App.Instance().mapCtx.started);
        App.Instance().coreCtx.AddHero(Reference.Get<HeroPackRef>("Ranger_pack"), true);
        GWalletHelper.AddCurrency(gems - GWalletHelper.GetBalance(), "TEST", "test");
        Press("UICamera/OnMapButtonsBar(Clone)/Buttons/StoreButton");
        Assert.True(RunUntil(() => GameObject.Find(Featured) != null, 600));
    }

    static int Count(string itemRefId)
    {
        return App.Instance().coreCtx.items.Count(i => i.refId == itemRefId);
    }

    [Fact]
    public void ABuyTakesThePriceAndAddsTheItemAndTooLittleCurrencyRefusesIt()
    {
        BootOn(BonusTaken, 600);
        OpenTheStoreWithGems(5);
        int bows = Count("bow_0");

        // The featured bow costs 4 gems.
        Press(Featured);
        Press("UICamera/ItemBuyConfirmationDialog(Clone)/BuyButton");
        Assert.Equal(1, GWalletHelper.GetBalance());
        Assert.Equal(bows + 1, Count("bow_0"));

        // 1 gem is too few: no confirmation, the purchase dialog asks for 3 more.
        Press(Featured);
        Assert.Null(GameObject.Find("UICamera/ItemBuyConfirmationDialog(Clone)"));
        Assert.Equal("You need 3 more gems", GameObject.Find("UICamera/IAPDialog(Clone)/TitleLabel").GetComponent<SpriteText>().Text);
        Assert.Equal(1, GWalletHelper.GetBalance());
        Assert.Equal(bows + 1, Count("bow_0"));

        // The billing answers unpaid: the purchase delivers nothing.
        Press("UICamera/IAPDialog(Clone)/RecommendedPlate/BuyButton");
        Assert.Equal("Delivery failed", GameObject.Find("UICamera/StandardDialog(Clone)/TitleText").GetComponent<SpriteText>().Text);
        Assert.Equal(1, GWalletHelper.GetBalance());
    }

    [Fact]
    public void TheDailyBonusIsGivenOnceADayAndAgainTheNextDay()
    {
        BootOn(PastTheTutorial, 600);
        CoreContext core = App.Instance().coreCtx;
        int soft = core.player.soft;

        // The map opened it by itself: day 1 gives 100 coins; the days to come are shadowed.
        Assert.True(UnityUtils.GetVisible(GameObject.Find("UICamera/DailyBonusDialog(Clone)/Items/Day2/Shadow")));
        Assert.False(UnityUtils.GetVisible(GameObject.Find("UICamera/DailyBonusDialog(Clone)/Items/Day1/Shadow")));
        Press("UICamera/DailyBonusDialog(Clone)/CollectButton");
        Assert.NotNull(GameObject.Find("UICamera/DailyBonusRewardDialog(Clone)"));
        Assert.Equal(soft + 100, core.player.soft);
        Assert.Equal(1, core.analytics.daysCounter);
        Assert.Contains("<daysCounter>1</daysCounter>", SaveText);
        Press("UICamera/DailyBonusRewardDialog(Clone)/Content/CloseButton");

        // Not again today.
        Assert.False(DailyBonusHandler.TryOpenDialog(core));
        Assert.Null(GameObject.Find("UICamera/DailyBonusDialog(Clone)"));

        // The next day: taken yesterday, so day 2 (150 coins).
        core.analytics.lastDBSavedTime = core.analytics.lastDBSavedTime.AddDays(-1);
        Assert.True(DailyBonusHandler.TryOpenDialog(core));
        EngineLoop.RunFrame();
        Press("UICamera/DailyBonusDialog(Clone)/CollectButton");
        Assert.Equal(soft + 250, core.player.soft);
        Assert.Equal(2, core.analytics.daysCounter);
    }

    [Fact]
    public void ABoxsRewardIsDeliveredOnce()
    {
        BootOn(BonusTaken, 600);
        OpenTheStoreWithGems(13);
        CoreContext core = App.Instance().coreCtx;
        int soft = core.player.soft;
        int iron = core.player.GetCurrency("currency_iron");
        int bows = Count("bow_0");

        // The store's first row is its box; buying one (5 gems) opens it.
        Press(FirstRowButton);
        Press("UICamera/BoxDialog(Clone)/BuyButton");
        Assert.Equal(8, GWalletHelper.GetBalance());
        Assert.True(RunUntil(() => GameObject.Find("UICamera/RewardDeliveredDialog(Clone)/Title/TitleLabel") != null, 900));
        Press("UICamera/RewardDeliveredDialog(Clone)/ButtonCollect");
        Assert.True(RunUntil(() => GameObject.Find("UICamera/RewardDeliveredDialog(Clone)") == null, 900));
        EngineLoop.RunFrames(60);

        // One of the box's rewards, once: 50 coins, 3 iron or the bow.
        int given = (core.player.soft == soft + 50 ? 1 : 0) + (core.player.GetCurrency("currency_iron") == iron + 3 ? 1 : 0) + (Count("bow_0") == bows + 1 ? 1 : 0);
        int unchanged = (core.player.soft == soft ? 1 : 0) + (core.player.GetCurrency("currency_iron") == iron ? 1 : 0) + (Count("bow_0") == bows ? 1 : 0);
        Assert.Equal(1, given);
        Assert.Equal(2, unchanged);
        Assert.Equal(1, core.boxes.Get().Single(b => b.refId == "box_1").purchaseCount);
    }
}
