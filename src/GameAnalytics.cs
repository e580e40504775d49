/*
 * Every Log_ method, and the two LogKontagent ones, passes an event name and alternating parameter
 * names and values to Send. Send turns the values into strings and hands them to
 * FlurryAnalytics.LogEvent. The only shared state is _core: Configure sets it, Finish clears it,
 * and Send checks only whether it is null. Configure must run first, or every call silently drops
 * its event. BattleId, ProductId and Join turn context objects into strings before they become
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// The game's analytics events. Each Log_ method sends one event, named after the method
/// (Log_MINE_GRABBED sends "MINE_GRABBED"), with its arguments as parameters, through the
/// analytics service; nothing is sent before Configure or after Finish.
/// </summary>
public static class GameAnalytics
{
    /// <summary>
    /// Where earned currency comes from.
    /// </summary>
    public enum FAUCET
    {
        /// <summary>
        /// Send turns enum values into strings with ToString, so the member name itself is what
        /// reaches the analytics data; renaming a member changes the value recorded from then on.
        /// </summary>
        DailyBonus,
        Dungeon,
        EventReward,
        IAP,
        MysteryBox,
        PartyLevelUp,
        Tutorial,
    }

    /// <summary>
    /// What spent currency goes to.
    /// </summary>
    public enum SINK
    {
        /// <summary>
        /// Sent by member name, like FAUCET, so these names are the values the sink events carry.
        /// </summary>
        DoubleSkillsPoint,
        MysteryBoxReroll,
    }

    /// <summary>
    /// Currencies counted by the currency events.
    /// </summary>
    public enum MONEY
    {
        /// <summary>
        /// The MONEY overloads send these names as the currency parameter; the string overloads
        /// send whatever id they are given.
        /// </summary>
        RUNE,
        SHARDS,
    }

    /// <summary>
    /// Only its null state is read here; no member of the core is used when building or sending an
    /// event.
    /// </summary>
    private static CoreContext _core;

    /// <summary>
    /// Starts sending events for this game core.
    /// </summary>
    public static void Configure(CoreContext core)
    {
        // Passing null here leaves Send as silent as after Finish.
        _core = core;
    }

    /// <summary>
    /// Stops sending events.
    /// </summary>
    public static void Finish()
    {
        _core = null;
    }

    /// <summary>
    /// Short form of a store product id for event parameters: its last part, without the
    /// package's dotted prefix ("com.studio.game.gems_pack_1" gives "gems_pack_1").
    /// </summary>
    public static string ZipIAPName(string productId)
    {
        // With no dot, LastIndexOf gives -1 and the whole id comes back ("gems" gives "gems"); a
        // trailing dot gives an empty string.
        return productId.Substring(productId.LastIndexOf('.') + 1);
    }

    public static void Log_HERO_DEATH(DungeonContext ctx, Actor actor)
    {
        // The hero parameter is the id of the reference in the actor's current state; the battle
        // parameter comes from BattleId.
        Send("HERO_DEATH", "battle", BattleId(ctx), "hero", actor.GetState().reference.id);
    }

    public static void Log_ADCOLONY_BUTTON_TAP()
    {
        Send("ADCOLONY_BUTTON_TAP");
    }

    public static void Log_ADCOLONY_CURRENCY_EARNED(int points)
    {
        Send("ADCOLONY_CURRENCY_EARNED", "points", points);
    }

    public static void Log_TUTORIAL_ACTION(Tutorial.TutorialEvent tutorialEvent)
    {
        // Whatever the tutorial event's ToString yields is what gets recorded as the action.
        Send("TUTORIAL_ACTION", "action", tutorialEvent);
    }

    public static void Log_TUTORIAL_COMPLETED()
    {
        Send("TUTORIAL_COMPLETED");
    }

    public static void Log_TUTORIAL_STAGE_SAVE(string stage)
    {
        Send("TUTORIAL_STAGE_SAVE", "stage", stage);
    }

    public static void Log_MYSTERY_BOX_OPEN(string boxId, string rewardId, int purchaseCount)
    {
        // Same parameters as the bonus reward event below, so the two can be compared by box,
        // reward and purchase count.
        Send("MYSTERY_BOX_OPEN", "box", boxId, "reward", rewardId, "purchase_count", purchaseCount);
    }

    public static void Log_MYSTERY_BOX_BONUS_REWARD(string boxId, string rewardId, int purchaseCount)
    {
        Send("MYSTERY_BOX_BONUS_REWARD", "box", boxId, "reward", rewardId, "purchase_count", purchaseCount);
    }

    public static void Log_MYSTERY_BOX_WINDOW_OPEN(string boxId)
    {
        Send("MYSTERY_BOX_WINDOW_OPEN", "box", boxId);
    }

    public static void Log_MYSTERY_BOX_PURCHASE(string boxId, string currency, int price, int count)
    {
        Send("MYSTERY_BOX_PURCHASE", "box", boxId, "currency", currency, "price", price, "count", count);
    }

    public static void Log_CHALLENGE_SENT(App.Configuration.Events.EventTypeConf eventType, string place, int rewardSoft, int playersCount)
    {
        // The event type and the place are sent through ToString like any other value.
        Send("CHALLENGE_SENT", "event", eventType, "place", place, "reward", rewardSoft, "players", playersCount);
    }

    public static void Log_CURRENCY_SINK(SINK sink, MONEY money, int amount, string param)
    {
        // This overload and the string one both send "CURRENCY_SINK" with the key "currency", so
        // their events land together whether the currency came as a MONEY value or as an id.
        Send("CURRENCY_SINK", "sink", sink, "currency", money, "amount", amount, "param", param);
    }

    public static void Log_CURRENCY_SINK(SINK sink, string currency, int amount, string param)
    {
        Send("CURRENCY_SINK", "sink", sink, "currency", currency, "amount", amount, "param", param);
    }

    public static void Log_CURRENCY_FAUCET(FAUCET faucet, MONEY money, int amount, string param)
    {
        // Mirrors the sink overloads: a MONEY value is sent by name, and the string overload below
        // sends the id as given.
        Send("CURRENCY_FAUCET", "faucet", faucet, "currency", money, "amount", amount, "param", param);
    }

    public static void Log_CURRENCY_FAUCET(FAUCET faucet, string currency, int amount, string param)
    {
        Send("CURRENCY_FAUCET", "faucet", faucet, "currency", currency, "amount", amount, "param", param);
    }

    public static void Log_HERO_ADDED(string heroId)
    {
        Send("HERO_ADDED", "hero", heroId);
    }

    public static void LogKontagent_LEVEL_UP_COMPLETED(Hero hero)
    {
        // The event name drops the method's prefix: this sends "LEVEL_UP_COMPLETED".
        Send("LEVEL_UP_COMPLETED", "hero", hero.refId);
    }

    public static void Log_RATE_ME_DENIED()
    {
        Send("RATE_ME_DENIED");
    }

    public static void Log_RATE_ME_CANCEL()
    {
        Send("RATE_ME_CANCEL");
    }

    public static void Log_RATE_ME_TAP()
    {
        Send("RATE_ME_TAP");
    }

    public static void Log_UPGRADE_REAGENT_PURCHASE_SUCCESS(Item item, int upgrade, string currencyId, int amount, int price)
    {
        Send("UPGRADE_REAGENT_PURCHASE_SUCCESS", "item", item.refId, "upgrade", upgrade, "currency", currencyId, "amount", amount, "price", price);
    }

    public static void Log_UPGRADE_REAGENT_PURCHASE_TAP(Item item, int upgrade, string currencyId, int amount, int price)
    {
        Send("UPGRADE_REAGENT_PURCHASE_TAP", "item", item.refId, "upgrade", upgrade, "currency", currencyId, "amount", amount, "price", price);
    }

    public static void Log_ITEM_UPGRADE_ATTEMPT(Item item, int upgrade, int price, string currency, bool success)
    {
        // Booleans go through ToString, so success is recorded as "True" or "False".
        Send("ITEM_UPGRADE_ATTEMPT", "item", item.refId, "upgrade", upgrade, "price", price, "currency", currency, "success", success);
    }

    public static void Log_ITEM_UPGRADE_TAP(Item item, int upgrade, int price, bool hard)
    {
        Send("ITEM_UPGRADE_TAP", "item", item.refId, "upgrade", upgrade, "price", price, "hard", hard);
    }

    public static void Log_UPGRADE_WINDOW_OPEN(Item item, int upgrade)
    {
        Send("UPGRADE_WINDOW_OPEN", "item", item.refId, "upgrade", upgrade);
    }

    public static void Log_DUNGEON_SPEEDUP_TAP(string missionId)
    {
        Send("DUNGEON_SPEEDUP_TAP", "mission", missionId);
    }

    public static void Log_DUNGEON_SPEEDUP_BUY(string missionId, TimeSpan time, int price, string currency, bool finishNow)
    {
        // The cast truncates: a span of 90.7 seconds is sent as "90".
        Send("DUNGEON_SPEEDUP_BUY", "mission", missionId, "seconds", (int)time.TotalSeconds, "price", price, "currency", currency, "finish_now", finishNow);
    }

    public static void Log_DUNGEON_CONQUERED(DungeonContext ctx, Dictionary<string, int> reagents, DungeonReward reward)
    {
        // Only the battle and the joined reagents become parameters; with reagents {a: 2, b: 5}
        // the value is "a=2,b=5".
        Send("DUNGEON_CONQUERED", "battle", BattleId(ctx), "reagents", Join(reagents));
    }

    public static void Log_DUNGEON_FAILED(DungeonContext ctx)
    {
        Send("DUNGEON_FAILED", "battle", BattleId(ctx));
    }

    public static void Log_DUNGEON_REVIVE_USED(DungeonContext ctx, int price, string currency)
    {
        Send("DUNGEON_REVIVE_USED", "battle", BattleId(ctx), "price", price, "currency", currency);
    }

    public static void Log_EVENT_CURRENCY_EARNED(CoreContext core, string currencyId, int amount)
    {
        // The core passed in is not consulted; whether the event goes out depends only on
        // Configure.
        Send("EVENT_CURRENCY_EARNED", "currency", currencyId, "amount", amount);
    }

    public static void Log_EVENT_REWARD_CLAIMED(CoreContext core, string rewardId, int price)
    {
        Send("EVENT_REWARD_CLAIMED", "reward", rewardId, "price", price);
    }

    public static void Log_EVENT_MBOX_SPIN(CoreContext core, string boxId, string rewardId)
    {
        Send("EVENT_MBOX_SPIN", "box", boxId, "reward", rewardId);
    }

    public static void Log_EVENT_START_SERVER_TIME_FAILED()
    {
        Send("EVENT_START_SERVER_TIME_FAILED");
    }

    public static void Log_MISSION_START_SERVER_TIME_FAILED()
    {
        Send("MISSION_START_SERVER_TIME_FAILED");
    }

    public static void Log_FUSION_ITEM_CONSUMED(int rarity, int upgrade, string runicId, string itemId, int xp)
    {
        Send("FUSION_ITEM_CONSUMED", "rarity", rarity, "upgrade", upgrade, "runic", runicId, "item", itemId, "xp", xp);
    }

    public static void Log_RUNIC_FUSION(int rarity, int upgrade, string runicId, int cost, int xp, int upgradesGained, List<MetaItem> itemsForFuse)
    {
        Send("RUNIC_FUSION", "rarity", rarity, "upgrade", upgrade, "runic", runicId, "cost", cost, "xp", xp, "upgrades_gained", upgradesGained, "items", itemsForFuse.Count);
    }

    public static void Log_RUNIC_EVOLUTION(int rarity, int unlockedLevel, string runicId, int cost)
    {
        Send("RUNIC_EVOLUTION", "rarity", rarity, "unlocked_level", unlockedLevel, "runic", runicId, "cost", cost);
    }

    public static void Log_RUNIC_ITEM_TUTORIAL(string runicId)
    {
        Send("RUNIC_ITEM_TUTORIAL", "runic", runicId);
    }

    public static void Log_HERO_LEVELUP_TRAINING_AVAILABLE(Hero hero)
    {
        Send("HERO_LEVELUP_TRAINING_AVAILABLE", "hero", hero.refId);
    }

    public static void Log_HERO_HIRE_TAP(string heroId)
    {
        Send("HERO_HIRE_TAP", "hero", heroId);
    }

    public static void Log_HERO_MENU_BUTTON_TAP()
    {
        Send("HERO_MENU_BUTTON_TAP");
    }

    public static void Log_HERO_SKILL_LEARNED(Hero hero, AbilityHeroRef ability, int points)
    {
        Send("HERO_SKILL_LEARNED", "hero", hero.refId, "skill", ability.id, "points", points);
    }

    public static void Log_HERO_SKILL_RESET_TAP(Hero hero, int price)
    {
        Send("HERO_SKILL_RESET_TAP", "hero", hero.refId, "price", price);
    }

    public static void Log_HERO_SKILL_RESET_SUCCESS(Hero hero, int price)
    {
        Send("HERO_SKILL_RESET_SUCCESS", "hero", hero.refId, "price", price);
    }

    public static void Log_IAP_CLICKED(CurrencyShopItem shopItem)
    {
        // A null shop item still sends the event, with an empty product parameter (see ProductId).
        Send("IAP_CLICKED", "product", ProductId(shopItem));
    }

    public static void Log_IAP_CANCELED(CurrencyShopItem shopItem)
    {
        Send("IAP_CANCELED", "product", ProductId(shopItem));
    }

    public static void Log_IAP_PURCHASED(CurrencyShopItem shopItem)
    {
        Send("IAP_PURCHASED", "product", ProductId(shopItem));
    }

    public static void Log_IAP_FAILED(CurrencyShopItem shopItem, int errorCode)
    {
        Send("IAP_FAILED", "product", ProductId(shopItem), "error", errorCode);
    }

    public static void LogKontagentEvent_IAP_VGP_OFFER_TAP(CurrencyShopItem shopItem, IAPDIalog.VGPFailReason failReason)
    {
        // Sends "IAP_VGP_OFFER_TAP" without the method's prefix, with the fail reason recorded by
        // its ToString.
        Send("IAP_VGP_OFFER_TAP", "product", ProductId(shopItem), "fail_reason", failReason);
    }

    public static void Log_IAP_MENU_BUTTON_TAP()
    {
        Send("IAP_MENU_BUTTON_TAP");
    }

    public static void Log_IAP_SOFT_MENU_BUTTON_TAP()
    {
        Send("IAP_SOFT_MENU_BUTTON_TAP");
    }

    public static void Log_STORE_BUTTON_TAP()
    {
        Send("STORE_BUTTON_TAP");
    }

    public static void Log_ICLOUD_BUTTON_TAP()
    {
        Send("ICLOUD_BUTTON_TAP");
    }

    public static void Log_ICLOUD_SAVE_TAP()
    {
        Send("ICLOUD_SAVE_TAP");
    }

    public static void Log_ICLOUD_LOAD_TAP()
    {
        Send("ICLOUD_LOAD_TAP");
    }

    public static void Log_ITEM_PURCHASED(ItemRef itemRef, int price, string currency, bool fromStore)
    {
        // fromStore is recorded as "True" or "False".
        Send("ITEM_PURCHASED", "item", itemRef.id, "price", price, "currency", currency, "from_store", fromStore);
    }

    public static void Log_ITEM_SOLD(ItemRef itemRef, string heroId, int price)
    {
        Send("ITEM_SOLD", "item", itemRef.id, "hero", heroId, "price", price);
    }

    public static void Log_ITEM_EQUIPPED(IEquippable item, string heroId)
    {
        Send("ITEM_EQUIPPED", "item", item.refId, "hero", heroId);
    }

    public static void Log_ITEM_UNEQUIPPED(IEquippable item, string heroId)
    {
        Send("ITEM_UNEQUIPPED", "item", item.refId, "hero", heroId);
    }

    public static void Log_MINE_CAPTURED(MapContext ctx, MapMine mine)
    {
        Send("MINE_CAPTURED", "mine", mine.id);
    }

    public static void Log_MINE_GRABBED(MapContext ctx, MapMine mine)
    {
        Send("MINE_GRABBED", "mine", mine.id);
    }

    public static void Log_SAVE_CORRUPTED(string saveType, string error)
    {
        Send("SAVE_CORRUPTED", "type", saveType, "error", error);
    }

    public static void Log_SPEEDUP_DIALOGUE_OPEN(string typeId, string timerId, int seconds)
    {
        Send("SPEEDUP_DIALOGUE_OPEN", "type", typeId, "timer", timerId, "seconds", seconds);
    }

    public static void Log_SPEEDUP_USED(string typeId, string timerId, int seconds, int price)
    {
        Send("SPEEDUP_USED", "type", typeId, "timer", timerId, "seconds", seconds, "price", price);
    }

    public static void Log_SPEEDUP_CONSUMABLE_USED(string typeId, string timerId, int seconds, string currencyId)
    {
        Send("SPEEDUP_CONSUMABLE_USED", "type", typeId, "timer", timerId, "seconds", seconds, "currency", currencyId);
    }

    private static string BattleId(DungeonContext ctx)
    {
        // currentBattle must not be null; a battle without a battleRef gives an empty battle
        // parameter rather than its id.
        return ctx.currentBattle.battleRef != null ? ctx.currentBattle.battleId : string.Empty;
    }

    private static string ProductId(CurrencyShopItem shopItem)
    {
        return shopItem != null ? shopItem.productId : string.Empty;
    }

    private static string Join(Dictionary<string, int> amounts)
    {
        // Pairs come out in the dictionary's enumeration order; an empty dictionary gives an empty
        // string.
        StringBuilder text = new StringBuilder();
        foreach (KeyValuePair<string, int> amount in amounts)
        {
            if (text.Length > 0)
            {
                // The comma goes between pairs only, so there is none at either end.
                text.Append(',');
            }
            text.Append(amount.Key).Append('=').Append(amount.Value);
        }
        return text.ToString();
    }

    /// <summary>
    /// Sends the event with its parameters given as name, value, name, value...
    /// </summary>
    private static void Send(string eventName, params object[] parameters)
    {
        // This is the single check behind Configure and Finish; every event method funnels through
        // it.
        if (_core == null)
        {
            return;
        }
        Dictionary<string, object> eventParams = new Dictionary<string, object>();
        // Stopping at i + 1 < Length drops a trailing name with no value: ("a", 1, "b") sends only
        // a = "1".
        for (int i = 0; i + 1 < parameters.Length; i += 2)
        {
            // Each name must be a string or the cast throws. A repeated name keeps its last value,
            // and a null value is sent as an empty string.
            eventParams[(string)parameters[i]] = parameters[i + 1] != null ? parameters[i + 1].ToString() : string.Empty;
        }
        // The library receives only string values, whatever types the Log_ methods were given.
        FlurryAnalytics.LogEvent(eventName, eventParams);
    }
}
