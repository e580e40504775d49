/*
 * The top HUD bar. It shows the hard and soft balances, the party level, a back-or-menu button,
 * sale badges, buttons that open the purchase dialog, and a free-credits button. Init must run
 * before Start, because Start reads _application to subscribe to the player's currency change
 * events, which OnDestroy removes again. Start also finds the child named TopLeft and, unless the
 * Properties build check excludes it, creates three Android buttons under it. Update then shows or
 * hides those buttons every frame depending on whether the map is open, the sign-in state and
 * gifting support.
 */
using System;
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.Plugins.ASocial;
using AJavaTools;
using Zenmetor.Advertising.GooglePlayGift;
using Zenmetor.Plugins;
using Zenmetor.Plugins.AAds;

public class TopBar : MonoBehaviour
{	
	public ButtonProcessor addHCButton;
	public ButtonProcessor addSCButton;

    public SaleBadge hcSaleBadge;
    public SaleBadge scSaleBadge;
	
	public SpriteText levelLabel;
	public TextScale levelLabelScale;

    public SpriteText backButtonLabel;
    public TextScale backButtonScale;
	public ButtonProcessor backButton;
    
    public ButtonProcessor tapjoyButton;

	public Transform coverButton;
	
	public SpriteText scLabel;
	public SpriteText hcLabel;
	
	private App _application;

    public event System.Action OnTapJoyTapped;

    private GameObject GPGSMenuButton;
    private GameObject GPGSMenuButtonSignedIn;
    private GameObject GiftingButton;
	
	private void Start()
	{
		// _application must already be set by Init, or this line throws on the first frame.
		_application.coreCtx.player.OnHardChanged += HCCahged;
		_application.coreCtx.player.OnSoftChanged += SCCahged;
		
		addHCButton.OnButtonPressed+=AddHCTapped;
		addSCButton.OnButtonPressed+=AddSCTapped;

        tapjoyButton.OnButtonPressed += TapJoyTapped;
        backButton.OnButtonPressed += BackButtonTapped;

		addHCButton.blinking = true;
		addSCButton.blinking = true;
        tapjoyButton.blinking = true;
		
		UpdateContent(_application.coreCtx);

        // GetComponentsInChildren includes this object itself. The first transform named TopLeft
        // wins, and if none is found no extra buttons are created.
        var transforms=GetComponentsInChildren<Transform>();
        Transform topLeftComponent = null;
        for(int i = 0; i < transforms.Length; i++)
        {
            if(transforms[i].gameObject && transforms[i].gameObject.name == "TopLeft")
            {
                topLeftComponent = transforms[i];
                break;
            }
        }

        if(topLeftComponent && !Properties.IsBuildAmazon())
        {
            var gpgsButtonPrefab = Resources.Load("Android/Prefabs/GPGSButton") as GameObject;
            GPGSMenuButton = Instantiate(gpgsButtonPrefab) as GameObject;
            if(GPGSMenuButton)
            {
                // Assigning transform.parent keeps the world position, so the prefab's local
                // position is saved and restored to keep its authored offset inside TopLeft.
                var vec = GPGSMenuButton.transform.localPosition;
                GPGSMenuButton.transform.parent = topLeftComponent;
                GPGSMenuButton.transform.localPosition = vec;
                AndroidGPGSSignIn aSIn = GPGSMenuButton.GetComponent<AndroidGPGSSignIn>();
                if(aSIn)
                {
                    aSIn.Init(_application);
                    aSIn.SetParentTransform(transform);
                }
            }

            var gpgsSignedInButtonPrefab = Resources.Load("Android/Prefabs/GPGSButtonSignedIn") as GameObject;
            GPGSMenuButtonSignedIn = Instantiate(gpgsSignedInButtonPrefab) as GameObject;
            if(GPGSMenuButtonSignedIn)
            {
                var vec = GPGSMenuButtonSignedIn.transform.localPosition;
                GPGSMenuButtonSignedIn.transform.parent = topLeftComponent;
                GPGSMenuButtonSignedIn.transform.localPosition = vec;
                AndroidGPGSSignIn aSIn = GPGSMenuButtonSignedIn.GetComponent<AndroidGPGSSignIn>();
                if(aSIn)
                {
                    aSIn.Init(_application);
                    aSIn.SetParentTransform(transform);
                }
                // The signed-in variant starts inactive, and Update turns it on once sign-in is
                // detected.
                GPGSMenuButtonSignedIn.SetActiveRecursively(false);
            }

            var giftButtonPrefab = Resources.Load("Android/Prefabs/AAdsGiftButton") as GameObject;
            GiftingButton = Instantiate(giftButtonPrefab) as GameObject;
            if(GiftingButton)
            {
                var vec = GiftingButton.transform.localPosition;
                GiftingButton.transform.parent = topLeftComponent;
                GiftingButton.transform.localPosition = vec;
                AndroidGiftingButton aGift = GiftingButton.GetComponent<AndroidGiftingButton>();
                if(aGift)
                {
                    aGift.Init(_application);
                    aGift.SetParentTransform(transform);
                }
                // The gifting button also starts inactive, and Update enables it while
                // Gifting.Supported is true.
                GiftingButton.SetActiveRecursively(false);
            }
        }
	}

    private void Update()
    {
        // Away from the map all three buttons are hidden. Each branch checks active first so that
        // SetActiveRecursively is called only on a change.
        if(_application.atMap)
        {
            if(PlayGameServices.IsSignedIn)
            {
                if(GPGSMenuButton && GPGSMenuButton.active) GPGSMenuButton.SetActiveRecursively(false);
                // The previous line has just hidden the plain button, so the signed-in button
                // appears in the same frame. If the plain button does not exist, the signed-in one
                // is never shown.
                if(GPGSMenuButtonSignedIn && !GPGSMenuButtonSignedIn.active) 
                {
                    if(GPGSMenuButton && !GPGSMenuButton.active)
                        GPGSMenuButtonSignedIn.SetActiveRecursively(true);
                }
            }
            else
            {
                if(GPGSMenuButton && !GPGSMenuButton.active) GPGSMenuButton.SetActiveRecursively(true);
                // This mirrors the signed-in case: the plain button is shown first, and then the
                // signed-in one is hidden in the same frame.
                if(GPGSMenuButtonSignedIn && GPGSMenuButtonSignedIn.active) 
                {
                    if(GPGSMenuButton && GPGSMenuButton.active)
                        GPGSMenuButtonSignedIn.SetActiveRecursively(false);
                }
            }

            if(Gifting.Supported)
            {
                if(GiftingButton && !GiftingButton.active) GiftingButton.SetActiveRecursively(true);
            }
            else
            {
                if(GiftingButton && GiftingButton.active) GiftingButton.SetActiveRecursively(false);
            }
        }
        else
        {
            if(GPGSMenuButton && GPGSMenuButton.active) GPGSMenuButton.SetActiveRecursively(false);
            if(GPGSMenuButtonSignedIn && GPGSMenuButtonSignedIn.active) GPGSMenuButtonSignedIn.SetActiveRecursively(false);
            if(GiftingButton && GiftingButton.active) GiftingButton.SetActiveRecursively(false);
        }
    }

	public void Init(App application)
	{
		_application = application;
	}
	
	public void UpdateContent(CoreContext ctx)
	{
		if(_application == null) return; // seem to be empty data in edit mode on transition screen

		// write HC and SC label
		hcLabel.Text = LocalizationUtils.SplitNumericDigits(GWalletHelper.GetBalance());
		// The hard balance is read from GWalletHelper and the soft balance from player data, both
		// formatted with SplitNumericDigits.
		scLabel.Text = LocalizationUtils.SplitNumericDigits(_application.coreCtx.player.soft);
		
		// The label reads Back while the UI context has started and Menu otherwise, matching the
		// branches in BackButtonTapped.
		if(_application.uiCtx.started)
		{
			backButtonLabel.Text = Strings.GetString("Back");
            backButtonScale.Scale();
		}
		else
		{
			backButtonLabel.Text = Strings.GetString("Menu");
            backButtonScale.Scale();
		}

        UpdateSalesState();
		
		// coverButton is kept at zero scale here and in BackButtonTapped, which expands it only
		// while it dispatches.
		coverButton.localScale = Vector3.zero;
		
		levelLabel.Text =ctx.partyLevel.ToString();
		levelLabelScale.Scale();
	}

    private void BackButtonTapped()
    {
        if (_application == null) return; // seem to be empty data in edit mode on transition screen
		
		// The cover is set to full scale before dispatch and back to zero afterwards, both within
		// this call.
		coverButton.localScale = Vector3.one;
        
		// During tutorial stage STAGE_2_UI the tap advances the tutorial instead of navigating.
		if(_application.coreCtx.isTutorial && _application.coreCtx.tutorial.stage == Tutorial.Stage.STAGE_2_UI)
		{
			_application.NextTutorialStage();
		}
		else if(_application.uiCtx.started)
		{
            _application.uiCtx.BackButtonPressed();
		}
		else
		{
			GameMenuDialog.ShowDialog(_application);
		}
		coverButton.localScale = Vector3.zero;
    }
	
	private void OnDestroy()
	{
        // The unsubscription goes through _application and is done only while App.IsInitialized
        // returns true.
        if (App.IsInitialized())
        {
            _application.coreCtx.player.OnHardChanged -= HCCahged;
            _application.coreCtx.player.OnSoftChanged -= SCCahged;
        }
	}
	
	private void HCCahged(int oldHC, int newHC)
	{
		// Only the new value is used; the old one is ignored.
		hcLabel.Text = LocalizationUtils.SplitNumericDigits(newHC);
	}
	
	private void SCCahged(int oldSC, int newSC)
	{
		scLabel.Text = LocalizationUtils.SplitNumericDigits(newSC);
	}
	
	private void AddHCTapped()
	{
		GameAnalytics.Log_IAP_MENU_BUTTON_TAP();
		
		// The flag picks the hard (true) or soft (false) purchase dialog, as in CanBuyDialog.
		IAPDIalog.Show(true);
	}
	
	private void AddSCTapped()
	{
		GameAnalytics.Log_IAP_SOFT_MENU_BUTTON_TAP();
		
		IAPDIalog.Show(false);
	}

    private void UpdateSalesState()
    {
        // When the config item's sale flag is off, the badge is cleared with null.
        if (_application.uiCtx.GetConfigItem().hcSale.Value)
        {
            hcSaleBadge.SetContent(HCItemWithLongestSale());
        }
        else
        {
            hcSaleBadge.SetContent(null);
        }

        if (_application.uiCtx.GetConfigItem().scSale.Value)
        {
            scSaleBadge.SetContent(SCItemWithLongestSale());
        }
        else
        {
            scSaleBadge.SetContent(null);
        }
    }

    private ShopConfigItem HCItemWithLongestSale()
    {
        ShopConfigGroup configHCGroup = _application.uiCtx.shopConfig.groups[(int)ShopConfigGroup.Type.HARD_PURCHASES];

        CurrencyShopItem itemWithLongestSale = null;
        // Starting at TimeSpan.MinValue lets the first on-sale item win. The strict > keeps the
        // earlier item on ties, and null is returned when nothing is on sale. For example, items
        // with 2h and 5h left yield the 5h item.
        TimeSpan longestSaleLength = TimeSpan.MinValue;

        foreach (ShopConfigGroup.Reference reference in configHCGroup.itemRefs)
        {
            var shopItem = reference.item as CurrencyShopItem;
            if (shopItem.OnSale())
            {
                var overrideTimeLeft = shopItem.overrideTimeLeft;

                if (overrideTimeLeft > longestSaleLength)
                {
                    longestSaleLength = overrideTimeLeft;
                    itemWithLongestSale = shopItem;
                }
            }
        }

        return itemWithLongestSale;
    }

    private ShopConfigItem SCItemWithLongestSale()
    {
        // Same search as HCItemWithLongestSale, over the SOFT_PURCHASES group.
        ShopConfigGroup configSCGroup = _application.uiCtx.shopConfig.groups[(int)ShopConfigGroup.Type.SOFT_PURCHASES];

        CurrencyShopItem itemWithLongestSale = null;
        TimeSpan longestSaleLength = TimeSpan.MinValue;

        foreach (ShopConfigGroup.Reference reference in configSCGroup.itemRefs)
        {
            var shopItem = reference.item as CurrencyShopItem;
            if (shopItem.OnSale())
            {
                var overrideTimeLeft = shopItem.overrideTimeLeft;

                if (overrideTimeLeft > longestSaleLength)
                {
                    longestSaleLength = overrideTimeLeft;
                    itemWithLongestSale = shopItem;
                }
            }
        }

        return itemWithLongestSale;
    }

    private void TapJoyTapped()
    {
        // Subscribers are notified before the connection check, so the event fires even when free
        // credits are not launched.
        if(OnTapJoyTapped != null) OnTapJoyTapped();
        if(_application.CheckInternetConnection(true)) Advertising.LaunchGetFreeCredits();
    }
}
