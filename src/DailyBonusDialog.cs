/*
 * Defines the data for one daily bonus reward and the dialog that lays out a run of them.
 * ShowDialog opens the prefab through the base class and then calls Initialize. Initialize fills
 * one anchor per reward: it marks past days as received, highlights the current day with an
 * animation, shades future days and builds a view suited to the reward type. Pressing the collect
 * button closes the dialog and then raises OnCollectButtonPressedEvent.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Which fields are read depends on type. Soft and hard currency use amount, Element uses id and
/// amount, and MysteryBox, HeroPack and Item use id. itemKind picks the extra label for every
/// reward and the rarity of a mystery box.
/// </summary>
public class DailyBonusReward
{
    public enum Type
    {
        SoftCurrency,
        HardCurrency,
        MysteryBox,
        RandomMysteryBox,
        Element,
        HeroPack,
        Item
    }

    public Type type;
    public string id;
    public int amount;
    public string itemKind;
}

public class DailyBonusDialog : AbstractDialog
{
    public UIButton collectButton;
    public Transform[] itemsAnchors;

    /// <summary>
    /// Raised after the collect button has closed the dialog; when null it is skipped.
    /// </summary>
    public Action OnCollectButtonPressedEvent;

    protected override string GetPrefabName()
    {
        return "DailyBonusDialog";
    }

    public static DailyBonusDialog ShowDialog(App app, List<DailyBonusReward> rewards, int day)
    {
        // The base result is cast with as and Initialize is called on it at once, so the prefab
        // needs a DailyBonusDialog component.
        DailyBonusDialog dialog = ShowDialog(app, "DailyBonusDialog") as DailyBonusDialog;
        dialog.Initialize(rewards, day);

        return dialog;
    }

    /// <summary>
    /// Maps "epic" and "legendary" to localized labels. Any other value, null included, gives an
    /// empty label.
    /// </summary>
    string GetItemKind(string itemKind)
    {
        if (itemKind == "epic")
            return Zenmetor.Localization.Strings.GetString("IDS_EPIC_DAILY_BONUS_LABEL");

        if (itemKind == "legendary")
            return Zenmetor.Localization.Strings.GetString("IDS_LEGENDARY_DAILY_BONUS_LABEL");

        return string.Empty;
    }

    void Initialize(List<DailyBonusReward> rewards, int day)
    {
        // Display is capped at 15 days. A longer list has its extra rewards ignored, a shorter one
        // fills only the first anchors, and both cases log the warning. itemsAnchors needs at
        // least as many entries as are shown.
        int rewardsCount = Mathf.Min(15, rewards.Count);
        if (rewards.Count != 15)
        {
            Debug.LogWarning("[!] rewards.Count != DailyBonusHandler.BONUS_DAYS");
        }
        for (int i = 0; i < rewardsCount; ++i)
        {
            // Index i stands for day i + 1. With day 3, the first two elements are marked
            // received, the third is the current day, and the rest keep their shadow as future
            // days.
            DailyBonusReward reward = rewards[i];
            DailyBonusDialogElement element = itemsAnchors[i].GetComponent<DailyBonusDialogElement>();

            // Adjust the reward state
            element.SetRewardReceived(i + 1 < day);

            // Adjust shadow
            UnityUtils.SetVisible(element.Shadow, i + 1 > day);

            // The current day is drawn as not received (no Mark, DisabledColor) but with its
            // shadow hidden, and it gets an animation prefab attached to it.
            if (i + 1 == day)
            {
                UnityUtils.SetVisible(element.Shadow, false);
                GameObject animationObject = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "DailyBonusItemAnimation");

                DailyBonusItemAnimation animation = animationObject.GetComponent<DailyBonusItemAnimation>();

                // The animation is parented first and its localPosition is then zeroed, which puts
                // it at the element's origin.
                animationObject.transform.parent = element.transform;
                animationObject.transform.localPosition = Vector3.zero;

                animation.StartAnimation();
            }

            // Adjust the item kind text
            element.SetAdditionalText(GetItemKind(reward.itemKind));

            // Adjust the title
            element.SetTitle(Zenmetor.Localization.Strings.GetStringFormat("IDS_DAILY_BONUS_DAY", (i + 1)));

            // Show title shade?
            UnityUtils.SetVisible(element.TitleShade.gameObject, reward.type == DailyBonusReward.Type.HeroPack || 
                                                                 reward.type == DailyBonusReward.Type.MysteryBox ||
                                                                 reward.type == DailyBonusReward.Type.RandomMysteryBox);

            // Create the reference item view
            if (reward.type == DailyBonusReward.Type.SoftCurrency || 
                reward.type == DailyBonusReward.Type.HardCurrency)
            {
                // The bool selects hard currency over soft currency.
                ReferenceView.CreateMoney(reward.type == DailyBonusReward.Type.HardCurrency, reward.amount, itemsAnchors[i]);
            }
            else if (reward.type == DailyBonusReward.Type.MysteryBox)
            {
                // The box is looked up by reward.id, and a failed lookup is logged.
                BoxRef boxRef = Reference.Find<BoxRef>(reward.id);
                if (boxRef == null)
                    Debug.LogError("[!] Can't find box[id='" + reward.id + "'] from reference");
                // The view's rarity follows itemKind: legendary gives RARITY_5, epic gives
                // RARITY_4, and anything else gives RARITY_3.
                ReferenceView referenceView = ReferenceView.Create(boxRef, itemsAnchors[i]);

                // Adjust size of item
                if (reward.itemKind == "legendary")
                    referenceView.SetRarity(ItemRarity.RARITY_5);
                else if (reward.itemKind == "epic")
                    referenceView.SetRarity(ItemRarity.RARITY_4);
                else
                    referenceView.SetRarity(ItemRarity.RARITY_3);
            }
            else if (reward.type == DailyBonusReward.Type.RandomMysteryBox)
            {
                // The random box always shows the "box_2" reference; reward.id is not read here.
                BoxRef boxRef = Reference.Get<BoxRef>("box_2");
                ReferenceView.Create(boxRef, itemsAnchors[i]);
            }
            else if (reward.type == DailyBonusReward.Type.Element)
            {
                BaseCurrencyRef currencyRef = Reference.Find<BaseCurrencyRef>(reward.id);
                if (currencyRef == null)
                    Debug.LogError("[!] Can't find currency[id='" + reward.id + "'] from reference");

                // Element rewards use a simple currency view parented to the anchor, with its
                // counter text set to light grey.
                GameObject currencyViewPrefab = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "CurrencyViewSimple");
                currencyViewPrefab.transform.parent = itemsAnchors[i];
                currencyViewPrefab.transform.localPosition = Vector3.zero;

                CurrencyViewSimple view = currencyViewPrefab.GetComponent<CurrencyViewSimple>();
                view.SetCurrency(currencyRef, reward.amount);
                view.counterText.SetColor(new Color(.9f, .9f, .9f));
                // The sprite is shifted down by an amount that depends on the id: 8 for
                // currency_stone_2, 4 for currency_stone_5 and 12 for any other id. It is then
                // sized 150 by 150.
                if(reward.id == "currency_stone_2")
                {
                    view.mainSprite.offset = new Vector3(0, -8, 0);
                }
                else if(reward.id == "currency_stone_5")
                {
                    view.mainSprite.offset = new Vector3(0, -4, 0);
                }
                else
                {
                    view.mainSprite.offset = new Vector3(0, -12, 0);
                }
                view.mainSprite.SetSize(150, 150);
            }
            else if (reward.type == DailyBonusReward.Type.HeroPack)
            {
                // Hero packs and items go straight from a lookup by id to the view factory.
                HeroPackRef heroPackRef = Reference.Find<HeroPackRef>(reward.id);
                ReferenceView.Create(heroPackRef, itemsAnchors[i]);
            }
            else if (reward.type == DailyBonusReward.Type.Item)
            {
                var itemRef = Reference.FindIItemRef(reward.id);
                ReferenceView.CreateItem(itemRef, itemsAnchors[i]);
            }
        }

        // The collect handler is subscribed only after every shown anchor has been filled.
        collectButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnCollectButtonPressed;
    }

    void OnCollectButtonPressed()
    {
        // The dialog is closed before the event is raised, so listeners run after the close has
        // begun.
        CloseDialog();

        if (OnCollectButtonPressedEvent != null)
            OnCollectButtonPressedEvent();
    }
}
