/*
 * Tracks a player's progress through the staged tutorial and applies stage-specific changes to the
 * game state. CompleteStage records the current stage as completed and logs it to analytics;
 * ValidateStage then advances stage by one, so the two are called in that order. ChangeCore adds
 * the heroForRescue hero at the first stage. At the fifth stage it zeroes all currencies, equips
 * the Ranger and credits hard currency. Configure starts the tutorial at the configured
 * firstStage.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System;
using UnityEngine;

public class Tutorial : Entity
{
    [Serializable]
    [XmlType("Tutorial.Configuration")]
    public class Configuration : EntityConfiguration
    {
        public Stage firstStage;
        public string firstBattleId;
        public string firstEncounterOutroRoomId;
        public string secondBattleId;
		public string heroFirstId;
        public Hero.Configuration heroPurchased;
		public Hero.Configuration heroForRescue;

        public Hero.Configuration heroForBossCombat;

        public int stage4initialHard;

        //Stage 5 rewards
        public int upgradeRewardQuantity;

        /// <summary>
        /// When the XML omits one of these elements, the serializer leaves the initializer value in
        /// place.
        /// </summary>
        public float bossCombatDelayBeforStart = 120;
        public float bossCombatDeltaDropAbility = 3;

        public string meteorFxId = string.Empty;

        public string initialBow = "bow_0";
        public string rewardBowID = "bow_104";

        public string upgradeRewardCurrency = "hard";
		
	}
	
	public bool isFirstRun = true;

    /// <summary>
    /// NUM_STAGES follows the last real stage, so advancing past STAGE_5_UI yields NUM_STAGES;
    /// STAGE_UNDEF marks that no stage has been completed.
    /// </summary>
    public enum Stage
    {
        STAGE_1_DUNGEON,
        STAGE_2_UI,
        STAGE_3_MAP,
        STAGE_4_DUNGEON,
        STAGE_5_UI,
        NUM_STAGES,
        STAGE_UNDEF
    }
    
    [XmlType("Tutorial.DungeonStage")]
    public enum DungeonStage
    {
        COMBAT_1,
        COMBAT_2,
        COMBAT_BOSS,
        NUM_STAGES
    }
    public enum TutorialEvent
    {
        _0_5_MOVIE_START,
        _0_9_MOVIE_FINISH,
        _1_CONTROLS_ATTACK,
        _1_1_CONTROLS_ATTACK,
        _2_CONTROLS_HEAL,
        _2_1_CONTROLS_HEAL,
        _3_CONTROLS_ABILITY,
        _3_1_CONTROLS_ABILITY,
        _4_5_STORE_OPEN,
        _5_STORE_OPTION_SELECT,
        _5_1_MAP_MOVE,
        _5_2_RANGER,
        _6_BATTLE_1,
        _7_BATTLE_2,
        _8_BOSS_DIALOGUE_1,
        _9_BOSS_DIALOGUE_2,
        _10_BOSS_AOE,
        _11_BOSS_DEAD,
        _12_INVENTORY_TAP,
        _13_EQUIP,
        _14_UPGRADE_TAP_INVENTORY,
        _15_ELEMENT_BUY,
        _16_UPGRADE_TAP,
        _17_UPGRADE_ANIMATION_SUCCESS,
    }

    public bool showDungeonPopup;
    public Stage stageCompleted = Stage.STAGE_UNDEF;
    public Stage stage;

    public void ValidateStage(CoreContext coreCtx)
    {
        // coreCtx is unused. Example: once STAGE_2_UI is completed, stage moves to STAGE_3_MAP; a
        // repeat call does nothing because stageCompleted no longer equals stage.
        if (stageCompleted != Stage.STAGE_UNDEF && stageCompleted == stage)
        {
            ++stage;
        }
    }

    public void CompleteStage()
    {
        // Stages outside the five real ones log nothing but are still recorded as completed.
        if ((this.stage) == Stage.STAGE_1_DUNGEON)
        {
            GameAnalytics.Log_TUTORIAL_STAGE_SAVE("Tutorial_first_combat");
        }
        else if ((this.stage) == Stage.STAGE_2_UI)
        {
            GameAnalytics.Log_TUTORIAL_STAGE_SAVE("Tutorial_store");
        }
        else if ((this.stage) == Stage.STAGE_3_MAP)
        {
            GameAnalytics.Log_TUTORIAL_STAGE_SAVE("Tutorial_map");
        }
        else if ((this.stage) == Stage.STAGE_4_DUNGEON)
        {
            GameAnalytics.Log_TUTORIAL_STAGE_SAVE("Tutorial_second_combat");
        }
        if ((this.stage) == Stage.STAGE_5_UI)
        {
            GameAnalytics.Log_TUTORIAL_STAGE_SAVE("Tutorial_upgrade");
        }
        stageCompleted = stage;
    }

    public void ChangeCore(CoreContext coreCtx) {
        ChangeCore(coreCtx, this.stage);
    }

    public void ChangeCore(CoreContext coreCtx, Stage stage_)
    {
        if (stage_ == Stage.STAGE_1_DUNGEON)
        {
            // create the Ranger
            if (coreCtx.heroes.Get().Find(h => (h.refId == GetCfg().heroForRescue.refId)) == null)
            {
                Hero newHero = new Hero();
                newHero.Configure(GetCfg().heroForRescue);

				coreCtx.entities.Add(newHero);

                // The hero is added to the entities before its default items, skills and the party
                // level are set up.
                ItemStateCalculator.AddDefaulItems(newHero.refId, coreCtx);
                newHero.ResetSkills();
                coreCtx.RecalculatePartyLevel();
            }
        }
        else if (stage_ == Stage.STAGE_5_UI)
        {
            // Every currency is zeroed before the stage4initialHard credit below.
            foreach (PlayerData.Currency c in coreCtx.player.currencies)
            {
                c.amount = 0;
            }

            var ranger = Hero.GetHeroById(coreCtx, "Ranger");
            // A Ranger above level 1 gets the configured reward bow. Otherwise the first
            // equippable inventory item other than that bow is used, and none may be found.
            if (ranger.level > 1)
            {
                Item item = coreCtx.GetItemByID(GetCfg().rewardBowID);
                Hero.GetHeroById(coreCtx, "Ranger").EquipItem(item, coreCtx);

                GWalletHelper.AddCurrency(GetCfg().stage4initialHard, "CREDIT_NEW_PLAYER_CURRENCY", "Completed HOD Tutorial");
            } else {
                Item item = null;

                // Iterating a copy keeps the loop valid even if EquipItem changes
                // coreCtx.itemsInIventory.
                List<Item> itemsInIventory = new List<Item>(coreCtx.itemsInIventory);

                foreach (Item itm in itemsInIventory)
                {
                    if (ranger.CanEquipItem(itm) && (itm.refId != GetCfg().rewardBowID))
                    {
                        item = itm;
                        Hero.GetHeroById(coreCtx, "Ranger").EquipItem(item, coreCtx);
                        break;
                    }
                }

                GWalletHelper.AddCurrency(GetCfg().stage4initialHard, "CREDIT_NEW_PLAYER_CURRENCY", "Completed HOD Tutorial");
            }
        }
    }

    public Configuration GetCfg()
    {
        return cfg as Configuration;
    }

    public override void Configure(EntityConfiguration cfg)
    {
        base.Configure(cfg);

        Configuration conf = GetCfg();
        // stageCompleted stays STAGE_UNDEF, so ValidateStage will not advance until CompleteStage
        // runs.
        this.stage = conf.firstStage;
    }
}
