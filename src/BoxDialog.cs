/*
 * Shows a mystery box's contents, prices and bonus track, and sells the box. SetContent puts up to
 * 4 preview rewards in the top line and lists every other random reward as coloured text behind a
 * "more items" button. It also builds the bonus line from tryRewards and shows the single and pack
 * prices. Pressing a reward view selects it and shows it in the preview panel; pressing "more
 * items" hides that panel and shows the text list. Buying opens the box once or tryInPack times,
 * shows the results, and rebuilds the bonus line when the results dialog closes.
 */
using System.Collections.Generic;
using Zenmetor.Localization;

public class BoxDialog : AbstractClosableButtonsDialog
{
    public RewardDialogElement selectedRewardPreview;

    public UnityEngine.GameObject randomItemsEnumerating;
    public UIScrollList enumeratingScrollList;
    public UISpritesAlligner bonusRewardsLine;
    public UISpritesAlligner topRewardLine;
    public SpriteText titleLabel;

    public PackedSprite moreRewardsPlateBackground;
    public PackedSprite moreRewardsSelectionFrame;
    public SpriteText moreRewardsText;
    public ButtonProcessor moreRewardsButton;
    public SpriteText enumeratingText;

    public UnityEngine.GameObject hcPriceIcon;
    public UnityEngine.GameObject scPriceIcon;
    public SpriteText priceText;

    public UnityEngine.GameObject hcPackPriceIcon;
    public UnityEngine.GameObject scPackPriceIcon;
    public SpriteText packPriceText;

    public SpriteText packNumberText;


    /// <summary>
    /// Line that receives preview rewards, plus a counter that caps it at 4.
    /// </summary>
    private UISpritesAlligner _currentRewardLine;
    private int _currentRewardsInLine = 0;

    private MetaBox _metaBox;

    /// <summary>
    /// Stays null until the first preview reward is added.
    /// </summary>
    private ReferenceView _selectedReward;

    protected override string GetPrefabName()
    {
        return "BoxDialog";
    }

    public static BoxDialog ShowDialog(MetaBox metaBox, App app)
    {
        app.MysteryBoxDetailsShown = true;

        BoxDialog ret = (ShowDialog(app, "BoxDialog") as BoxDialog);
        ret.SetContent(metaBox);
        GameAnalytics.Log_MYSTERY_BOX_WINDOW_OPEN(metaBox.boxRef.id);

        return ret;
    }

    void SetContent(MetaBox metaBox)
    {        
        // With a null box nothing is filled in, and the dialog keeps its prefab contents.
        if (metaBox == null)
        {
            return;
        }
        this._metaBox = metaBox;

        // Content is filled only when the box is not EMPTY and has both INIT and INSHOP; otherwise
        // SetContent returns before any field is set.
        bool visible = 
            !metaBox.state.Has(MetaBox.State.EMPTY) && 
            metaBox.state.Has(MetaBox.State.INIT) && 
            metaBox.state.Has(MetaBox.State.INSHOP);

        if (!visible)
        {
            return;
        }        

        titleLabel.Text = metaBox.boxRef.name;
        UnityUtils.Scale(titleLabel);

        _currentRewardLine = topRewardLine;
        
   
        string rewardsEnumerating = string.Empty;   
        int additionalRewardsCount = 0;      

        foreach (RewardRef rewardRef in metaBox.boxRef.randomRewards)
        {
            // Hero packs for heroes the player already owns are skipped completely: they are
            // neither previewed nor counted.
            if (rewardRef.type == RewardRef.RewardType.HERO_PACK)
            {
                if (_app.coreCtx.IsThereHero(rewardRef.rewardId))
                {             
                    continue;                    
                }
            }

            // Rewards placed in the preview line are not counted in additionalRewardsCount.
            if (AddRewardToPreview(rewardRef))
            {
                continue;
            }

            additionalRewardsCount++;

            switch(rewardRef.type)
            {
                case RewardRef.RewardType.ITEM:
                    IItemRef itemRef = Reference.FindIItemRef(rewardRef.rewardId);
                    if (itemRef == null)
                    {
                        // When an id fails to resolve, SetContent returns here, so the more-items
                        // text, the list, the bonuses and the prices are left unset.
                        return;
                    }

                    // Each entry is a colour code followed by the text; for example, a colour of
                    // (1,0.5,0,1) and the name Sword give "RGBA(1,0.5,0,1)Sword[#]".
                    rewardsEnumerating += string.Format("{0}{1}[#]",
                        GetRarityTextColourCode(itemRef.GetItemRef().rarity), itemRef.GetItemRef().name);
                    break;
                case RewardRef.RewardType.CURRENCY:
                    BaseCurrencyRef currencyRef = Reference.Find<BaseCurrencyRef>(rewardRef.rewardId);
                    if (currencyRef == null)
                    {
                        return;
                    }

                    rewardsEnumerating += string.Format("{0}{1} {2}[#]",
                        GetRarityTextColourCode(currencyRef.rarity), rewardRef.amount, currencyRef.name);
                    break;
                case RewardRef.RewardType.MONEY:
                    // "hard" money uses the RARITY_3 colour and "soft" uses the RARITY_1 colour;
                    // any other id ends SetContent.
                    if (rewardRef.rewardId == "hard")
                        {
                            rewardsEnumerating += string.Format("{0}{1} {2}[#]",
                                GetRarityTextColourCode(ItemRarity.RARITY_3), rewardRef.amount, Strings.GetString("IDS_GEMS2_ANDROID"));
                        }
                        else if (rewardRef.rewardId == "soft")
                        {
                            rewardsEnumerating += string.Format("{0}{1} {2}[#]",
                                GetRarityTextColourCode(ItemRarity.RARITY_1), rewardRef.amount, Strings.GetString("coins"));
                        }
                        else
                        {
                            return;
                        }             
                    break;
                case RewardRef.RewardType.HERO_PACK:
                    HeroPackRef heroPackRef = Reference.Find<HeroPackRef>(rewardRef.rewardId);
                    ClassHeroRef hero = Reference.Find<ClassHeroRef>(heroPackRef.heroRef);

                    rewardsEnumerating += Strings.GetStringFormat("Hero {0}", hero.name);
                    break;
                default:
                    return;
            }             
                
            // Every entry, including the last one, is followed by ", ".
            rewardsEnumerating +=", ";
        }

        moreRewardsText.Text = Strings.GetStringFormat("{0} more items", additionalRewardsCount);
        UnityUtils.SetVisible(moreRewardsSelectionFrame.gameObject, false);
        // The plate uses the first rarity colour from the shop config.
        moreRewardsPlateBackground.Color = App.Conf().shopConfig.rarityItemsColours[0];
        moreRewardsButton.OnButtonPressed += Handle_moreItemsPressed;

        // The text is moved into a new container so the scroll list can hold it as an item;
        // ScanChildren runs after AddItem so the container picks up the moved text.
        UnityEngine.GameObject container = new UnityEngine.GameObject("Container");
        UIListItemContainer listItemContainer = container.AddComponent<UIListItemContainer>();

        enumeratingText.Text = rewardsEnumerating;
        enumeratingText.transform.parent = container.transform;
        enumeratingText.transform.localPosition = UnityEngine.Vector3.zero;

        enumeratingScrollList.AddItem(listItemContainer);
        listItemContainer.ScanChildren();
        enumeratingScrollList.UpdateCamera();

        // The text list stays hidden until "more items" is pressed.
        UnityUtils.SetVisible(randomItemsEnumerating, false);

        UpdateBonuses();

        UnityUtils.SetVisible(hcPriceIcon, _metaBox.boxShopItem.currency == "hard");
        UnityUtils.SetVisible(scPriceIcon, _metaBox.boxShopItem.currency == "soft");
        priceText.Text = _metaBox.boxShopItem.price.ToString();

        UnityUtils.SetVisible(hcPackPriceIcon, _metaBox.boxShopItem.packCurrency == "hard");
        UnityUtils.SetVisible(scPackPriceIcon, _metaBox.boxShopItem.packCurrency == "soft");
        packPriceText.Text = _metaBox.boxShopItem.packPrice.ToString();

        packNumberText.Text = Strings.GetStringFormat("Buy {0} Chests", _metaBox.boxShopItem.tryInPack);
    }

    /// <summary>
    /// Returns true when the reward is added to the preview line, which needs fewer than 4 entries
    /// already and the reward's preview flag set. The first reward added becomes the selected one
    /// and fills the preview panel.
    /// </summary>
    private bool AddRewardToPreview(RewardRef rewardRef)
    {
        if (_currentRewardsInLine < 4)
            if (rewardRef.preview)
            {
                ReferenceView rewardView = ReferenceView.Create(rewardRef);
                rewardView.selected = false;
                rewardView.OnItemPressed += Handle_RewardPressed;
                if (_selectedReward == null)
                {
                    _selectedReward = rewardView;
                    _selectedReward.selected = true;
                    selectedRewardPreview.SetContent(rewardRef, _app.coreCtx);
                }
                _currentRewardLine.AddObject(rewardView.gameObject);
                _currentRewardsInLine++;
                return true;
            }

        return false;
    }

    public static string GetRarityTextColourCode(ItemRarity rarity)
    {
        UnityEngine.Color colour = App.Conf().shopConfig.rarityTextColors[(int)rarity];
        // Uses the invariant culture so channel values always use '.' as the decimal separator;
        // the rarity's integer value indexes rarityTextColors.
        return string.Format(System.Globalization.CultureInfo.InvariantCulture, "RGBA({0},{1},{2},{3})", colour.r, colour.g, colour.b, colour.a);
    }

    /// <summary>
    /// Clears the line and rebuilds it from tryRewards on every call, passing the box's
    /// purchaseCount to each element. It runs again each time a results dialog closes.
    /// </summary>
    public void UpdateBonuses()
    {
        bonusRewardsLine.Reset();
        foreach (KeyValuePair<int, RewardRef> bonusReward in _metaBox.boxRef.tryRewards)
        {
            UnityEngine.GameObject rewardGO = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "BonusDialogElement");
            BonusDialogElement bonusElement = rewardGO.GetComponent<BonusDialogElement>();
            bonusElement.SetContent(bonusReward.Value, _metaBox.box.purchaseCount, _app.coreCtx);
            ReferenceView rewardView = bonusElement.GetRewardView();
            rewardView.OnItemPressed += Handle_RewardPressed;
            bonusRewardsLine.AddObject(rewardGO);
        }
    }

    private void Handle_RewardPressed(ReferenceView rewardView)
    {
        UnityUtils.SetVisible(randomItemsEnumerating, false);
        UnityUtils.SetVisible(moreRewardsSelectionFrame.gameObject, false);
        UnityUtils.SetVisible(selectedRewardPreview.gameObject, true);
        // If no preview reward exists, _selectedReward may still be null here.
        if (_selectedReward != null)
            _selectedReward.selected = false;
        // The pressed view replaces the previous selection and feeds the preview panel with its
        // RewardRef.
        _selectedReward = rewardView;
        _selectedReward.selected = true;
        selectedRewardPreview.SetContent(rewardView.reference as RewardRef, _app.coreCtx);
    }

    private void Handle_moreItemsPressed()
    {
        if (_selectedReward != null)
            _selectedReward.selected = false;
        // The preview panel and the text list are shown one at a time; this shows the list and its
        // frame.
        UnityUtils.SetVisible(selectedRewardPreview.gameObject, false);
        UnityUtils.SetVisible(randomItemsEnumerating, true);
        UnityUtils.SetVisible(moreRewardsSelectionFrame.gameObject, true);
    }

    protected override void OnButtonPressed(string buttonID)
    {
        // "buy" opens the box once, priced by currency and price.
        if (buttonID == "buy")
            if (StandardDialog.CanBuyDialog(_app, _metaBox.boxShopItem.currency == "hard", _metaBox.boxShopItem.price, _metaBox.boxShopItem.id))
                {
                    _app.onMysteryBoxSpin = true;
                    GameAnalytics.Log_MYSTERY_BOX_PURCHASE(_metaBox.boxRef.id, _metaBox.boxShopItem.currency, _metaBox.boxShopItem.price, 1);
                    List<ResultedReward> rewards = _metaBox.box.Open(_app.coreCtx);
                    RewardDeliveredDialog rewardDialog = RewardDeliveredDialog.ShowDialog(_app, rewards, _metaBox);
                    rewardDialog.OnDialogClosed += UpdateBonuses;
                }

        if (buttonID == "buyMore")
            if (StandardDialog.CanBuyDialog(_app, _metaBox.boxShopItem.packCurrency == "hard", _metaBox.boxShopItem.packPrice, _metaBox.boxShopItem.id))
            {
                GameAnalytics.Log_MYSTERY_BOX_PURCHASE(_metaBox.boxRef.id, _metaBox.boxShopItem.packCurrency, _metaBox.boxShopItem.packPrice,
                                                       _metaBox.boxShopItem.tryInPack);

                // Opens the box tryInPack times and merges the results; for example, tryInPack 10
                // gives 10 opens shown in one results dialog. Analytics logs this once, with the
                // pack price and the count.
                List<ResultedReward> rewards = new List<ResultedReward>();
                for (int i = 0; i < _metaBox.boxShopItem.tryInPack; ++i)
                {
                    _app.onMysteryBoxSpin = true;
                    List<ResultedReward> singleReward = _metaBox.box.Open(_app.coreCtx);
                    rewards.AddRange(singleReward);
                }

                // Saves the core state once, after all the opens.
                _app.Save(SaveManager.SaveType.Core);
                RewardDeliveredDialog rewardDialog = RewardDeliveredDialog.ShowDialog(_app, rewards, _metaBox);
                rewardDialog.OnDialogClosed += UpdateBonuses;
            }
    }
}
