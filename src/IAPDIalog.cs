using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.Localization;
using LitJson;
using UnityEngine;

/// <summary>
/// Main in app shop and purchase dialog class.
/// It instigated at the App class where makes all purchases and work with shop.
/// GWallet is using provides purchasing of any gems with some amount of grats
/// or if there are no enough gems for purchase, there is a direct gems buying
/// through IAP (InAppPurchase plugin).
/// </summary>
[RequireComponent(typeof(Freezer))]
public class IAPDIalog : MonoBehaviour, IShopConfigProvider
{
    public enum VGPFailReason 
    {
        ITEM_DISABLED = 0,
        PLAYER_HAS_HERO,
        UNDEF,
        NOTFAIL,
    }

    #region Local variables
    
    //Dialog animation and processing variables
    static public float rotationSpeed = 0.1f;
    private bool _showHC = true;
    private bool _hc = true;
    private float timeScale = 1.0f;
    
    //Dictionary for iap plates background positions save
    public static Dictionary<string, float> iapPlatesShifts = new Dictionary<string, float>();

    //List of iap plate GUI components that had been placed into the IAP scrollList
    private List<IAPPlate> iapPlates = new List<IAPPlate>();

    //Instances list of IAP plates that are out of IAP scroll list and not displayed
    public List<UIListItemContainer> iapInactiveScrollItemList = new List<UIListItemContainer>();
    
    //Setting that defines LOCK state of the dialog
    private bool _dialogLocked = true;

    //Current state of a purchase transaction
    private ICInAppPurchase.TRANSACTION_STATE _currentTransactionState;

    //Currency shop item that had been chosen before purchase starting
    //null when there is no purchase on progress
    private CurrencyShopItem _currentActiveItem;

    //Links to the App class
    private ICInAppPurchase _icinappPurchase;
    private App _app;

    //IAP dialog instance.
    //IAPDIalog is a singleton class 
    private static IAPDIalog instance = null;

    //Fires when dialog is closed
    public event Action DialogClosed;

    //Fires when products are refreshed in IAP Dialog
    private event Action refreshFinished;

    //Quantity of gems necessary to complete a levelling case
    private int _price;

    //Defines if we need to refresh products
    private bool _refreshProducts;

    //Variable for storing VGP's productID purchasing eashe it couldn't be run immediatelly
    private string _vgpProductID = string.Empty;

    public void RefreshProducts(System.Object obj = null)
    {
        UnityEngine.Debug.Log("**SUBSCRIPTION DEBUG** RefreshProducts() - ICInAppPurchase.GetInstance().isProductListInitialized = false;");
        // Marks the store list as uninitialized. Plates are cleared and locked only while the
        // dialog is open.
        ICInAppPurchase.GetInstance().isProductListInitialized = false;
        _refreshProducts = true;

        if (_opened)
        {
            foreach (IAPPlate iap in iapPlates)
            {
                iap.ClearContent();
                iap.Lock();
            }

            recommendedPlate.ClearContent();
            recommendedPlate.Lock();
        }

    }

    #endregion

    ////////////////////
    #region Properties
    ////////////////////

    //Shop config current dialog is actuallized by
    private ShopConfig _shopConfig;
    public ShopConfig shopConfig
    {
        get { return _shopConfig; }
    }

    /// <summary>
    /// Sets the dialog lock status
    /// </summary>
    public bool dialogLocked
    {
        get { return _dialogLocked; }

        set
        {
            // Time scale is only changed here while the dialog is closed. While it is open,
            // OpenDialog holds it at 0 and CloseDialog restores the saved value. Unlocking a
            // closed dialog sets the scale to 1, not to the saved value.
            if(!_opened)
            {
                if (value)
                {
                    Time.timeScale = 0;
                }
                else
                {
                    Time.timeScale = 1;
                }
            }
            
            _dialogLocked = value;
            // show rotated globe
            _rotateLoader = value;

            modalOverlay.SetActiveRecursively(value);
            UnityUtils.SetVisible(modalOverlay, value);
        }
    }

    /// <summary>
    /// Gets the class instance
    /// IAPDIalog does exists as a single instance
    /// </summary>
    /// <returns></returns>
    public static IAPDIalog GetInstance() { return instance; }

    #endregion

    ////////////////////////
    #region UIComponents
    ///////////////////////

    /// <summary>
    /// List of all IAP itmes displayed by this scrollList
    /// </summary>
    public UIScrollList iapScrollList;
    /// <summary>
    /// IAP dialog close button
    /// </summary>
    public ButtonProcessor closeButton;
    /// <summary>
    /// Button for free gems from special sponsors
    /// </summary>
    public ButtonProcessor freeGemsButton;
    ///// <summary>
    ///// Dialog title SpriteText (PlayerFriendly)
    ///// immersive sprite UI component
    ///// </summary>
    public SpriteText titleLabel;
    ///// <summary>
    ///// Dialog title TextScale component from NGUI
    ///// </summary>
    public TextScale titleScale;
    ///// <summary>
    ///// No purchase lock plane
    ///// </summary>
    public GameObject modalOverlay;
    /// <summary>
    /// Dialog loader container
    /// It rotates while dialog is locked
    /// </summary>
    public Transform globalLoading;
    private bool _rotateLoader;
    public IAPPlate recommendedPlate;
    private Freezer freezer;
    private bool _opened = false;
    #endregion

    

    /// <summary>
    /// Checks the availability of the purchased (but unasigned) IAPs
    /// i.e. the number of available (purchased) but unconsumed items is checked
    /// Note: This doesn't ignore the state of ICInAppPurchase.
    /// </summary>
    /// <returns><c>true</c>, if there are still IAP's, <c>false</c> otherwise.</returns>
    public static bool HasUndeliveredIAPs()
    {
        if (instance != null)
        {
            return (instance._icinappPurchase.GetRetrievalQueueCount() != 0);
        }

        return false;
    }

    /// <summary>
    /// Retrives the available unconsumed InAppPurchases, 
    /// which has been purchased. I.e. add the gems, food or other
    /// currency to the player's balance and consume the IAP.
    /// Does nothing, if there are no more purchase, which are unconsumed.
    /// </summary>
    public static void TryRetriveProducts()
    {
        if (instance != null)
        {
            instance.RetrivePurchasedProducts();
        }
    }

    /// <summary>
    /// Gets the price for the specified currency shop item
    /// </summary>
    /// <param name="iap">Shop item</param>
    /// <param name="currencyCode">Out param that return the currency code in three letter code format(USD, EUR, etc.)</param>
    /// <param name="price">Out param that return maximum of the shop items</param>
    public static void GetPriceByCurrencyShopItem(CurrencyShopItem iap, out string currencyCode, out float price)
    {
        CInAppPurchaseProduct[] availableProducts = ICInAppPurchase.GetInstance().GetAvailableProducts();

        currencyCode = string.Empty;
        price = 0;
        if (availableProducts != null && !System.String.IsNullOrEmpty(iap.productId))
        {
            foreach (CInAppPurchaseProduct product in availableProducts)
            {
                if (product.GetProductIdentifier().Equals(iap.productId))
                {
                    currencyCode = product.GetCurrencySymbol();
                    price = (float)product.GetPrice();

                    // An empty currency symbol falls back to USD and the default price. With no
                    // matching product, the code stays empty and the price stays 0.
                    if (currencyCode.Length == 0)
                    {
                        currencyCode = "USD";
                        price = iap.defaultPrice.HasValue ? (float)iap.defaultPrice.Value : 0f;
                    }

                    break;
                }
            }

        }

    }

    /// <summary>
    /// Gets the default price of the shop item in cents, 0 if it has none
    /// </summary>
    /// <param name="iap">Shop item</param>
    public static int GetPriceCents(CurrencyShopItem iap)
    {
        if (iap.defaultPrice.HasValue)
        {
            // The cast truncates, so 4.99 becomes 499 and 4.995 also becomes 499.
            return (int)(iap.defaultPrice.Value * 100);
        }

        return 0;
    }

    /// <summary>
    /// Basically initializes IAPDIalog singleton
    /// calls loading from bundle and creating GameObject instance
    /// with all constraints like parent camera, transform etc.
    /// creating instance of InApp purchase plugin
    /// </summary>
    /// <param name="app">Application class ref</param>
    public static bool Initialize(App app, ShopConfig shopConfig)
    {
        // Initialization is refused if any IAPDIalog already exists in the scene, if an argument
        // is null, or if the singleton is already set.
        IAPDIalog[] oldIAPDialog = (UnityEngine.Object.FindObjectsOfType(typeof(IAPDIalog)) as IAPDIalog[]);
        if (oldIAPDialog.Length > 0)
        {
            return false;
        }

        if (shopConfig == null)
            return false;
        
        if (app == null)
        {
            return false;
        }
        
        if ( (instance != null))
        {
            return false;
        }
        
        GameObject iapPrefab;
        iapPrefab = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "IAP/IAPDialog");
        iapPrefab.transform.parent = app.uiCamera.transform;
        iapPrefab.transform.localPosition = UnityEngine.Vector3.zero;
        instance = iapPrefab.GetComponent<IAPDIalog>();
        // Captures the time scale in use before the dialog first opens.
        instance.timeScale = UnityEngine.Time.timeScale;
        instance._shopConfig = shopConfig;
        instance._app = app;
        instance.PostInit();
        
        return true;
    }

    /// <summary>
    /// Completely deletes the IAPDIalog singleton instance
    /// i.e. when it is shut down.
    /// </summary>
    public static void Shutdown()
    {
        if (instance != null)
        {
            GameObject instanceGO = instance.gameObject;
            instance._app = null;
            // The singleton is cleared before Destroy, so GetInstance returns null from this point
            // on.
            instance = null;
            UnityEngine.GameObject.Destroy(instanceGO);
        }
    }

    //Actually does all initialization connecting to the AndroidInAppPurchase plugin
    // and adds all currency shop items to the awailable IAP's list
    void PostInit()
    {
        ////AInAppPurchase plugin initialization
        IAPProcessor processor = base.gameObject.AddComponent<IAPProcessor>();
        processor.Init(this, String.Empty);

        Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.PurchasePending += HandlePurchasePending;
        
        Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.PurchaseConfirmed += HandlePurchaseConfirmed;

        Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.PurchaseFailed += HandlePurchaseFailed;

        Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.PurchaseCancelled += HandlePurchaseCancelled;
        
        //Button callbacks initializations
        closeButton.OnButtonPressed += CloseDialog;
        freeGemsButton.OnButtonPressed += OpenTapJoy;

        List<CurrencyShopItem> curShopItems = new List<CurrencyShopItem>();
        // Every entry of group 1 is expected to be a CurrencyShopItem. iapIconsShift needs at
        // least as many entries as the group has items, because both are indexed by position.
        foreach (ShopConfigGroup.Reference iapRaw in _shopConfig.groups[1].itemRefs)
        {
            curShopItems.Add(iapRaw.item as CurrencyShopItem);
        }

        for (int i = 0; i < curShopItems.Count; i++)
        {
            CurrencyShopItem iap = curShopItems[i];
            iapPlatesShifts[iap.productId] = App.Conf().iapConfig.iapIconsShift[i];
        }

        ShopConfigGroup iaps = _shopConfig.groups[1];

        // One plate is created per group 1 item, which limits how many items a refresh can show.
        foreach (ShopConfigGroup.Reference iapRaw in iaps.itemRefs)
        {
            //Setting up the local variables for future plate and container initialization
            GameObject iapPlate = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "IAP/IAPPlate");
            IAPPlate iapScript = iapPlate.GetComponent<IAPPlate>();

            GameObject plateContainer = new GameObject("iapPlateContainer");
            UIListItemContainer plateListItem = plateContainer.AddComponent<UIListItemContainer>();
            
            // Parenting plate under its container
            iapPlate.transform.parent = plateContainer.transform;
            iapPlate.transform.localPosition = UnityEngine.Vector3.zero;

            // Adding the container to the scroll list
            iapScrollList.InsertItem(plateListItem, 0);
            plateListItem.ScanChildren();

            // Adding the plate to the plates list
            iapPlates.Add(iapScript);

            iapScript.ClearContent();
            iapScript.BuyPressed += OnBuyPressed;
		}
		
		recommendedPlate.ClearContent();
		recommendedPlate.BuyPressed += OnBuyPressed;
		
        iapScrollList.SetupCameraAndSizes();
        instance._icinappPurchase = ICInAppPurchase.GetInstance();
        instance.freezer = instance.gameObject.GetComponent<Freezer>();

        // The dialog stays frozen at z 20 until OpenDialog unfreezes it.
        instance.transform.localPosition = new Vector3(0, 0, 20);
        instance.freezer.Freez();
        instance.gameObject.active = true;
    }

    /// <summary>
    /// Show the purchase dialog on the screen.
    /// </summary>
    /// <param name="hc">Hard currency flag. true - spend gems. false - spend coins</param>
    /// <param name="price">Specific price. 0 if the player want to buy anything. or positive number like upgrade price</param>
    /// <returns>Returns IAPDIalog instance itself</returns>
    public static IAPDIalog Show(bool hc, int price)
    {
        if (instance == null)
        {
            return null;
        }
        
        instance.OpenDialog(hc, price);
        
        return instance;
    }
    
    /// <summary>
    /// Show the purchase dialog on the screen.
    /// </summary>
    /// <param name="hc">Hard currency flag. true - spend gems. false - spend coins</param>
    /// <returns>Returns IAPDIalog instance itself</returns>
    public static IAPDIalog Show(bool hc)
    {
        return Show(hc, 0);
    }

    /// <summary>
    /// Opens the IAP dialog dependent of the parameters set
    /// the HC flag and the price.
    /// </summary>
    /// <param name="hc">Hard currency flag. true - spend gems. false - spend coins</param>
    /// <param name="price">Specific price. 0 if the player want to buy anything. or positive number like upgrade price</param>
    void OpenDialog(bool hc, int price)
    {
        // Without a connection the dialog stays closed and no state changes.
        if (!_app.CheckInternetConnection(true))
        {
            return;
        }

        _app.IAPPopUpShown = true;

        _opened = true;
        _app.dialogsQueue.Push(this.transform);
        freezer.Unfreez();
        _hc = hc;
        _price = price;       
        
        //Set the title string
        titleLabel.Text = GenerateTitle(_hc, _price, _app.coreCtx.player);
        titleScale.Scale();
        
        // The current scale is saved so CloseDialog can restore it, and the game is paused while
        // the dialog is open.
        timeScale = Time.timeScale;
        Time.timeScale = 0;
        
        // _opened is already true at this point, so the refresh clears and locks every plate until
        // the next Update fills them.
        RefreshProducts();
        _showHC = _hc;

        // The dialog is already open, so unlocking here leaves the time scale at 0.
        dialogLocked = false;
        iapScrollList.ScrollListTo(0);

        if (_app.dungeonCtx == null || !_app.dungeonCtx.started)
        {
            PlayHavenHandler.Handle_BankStart();
        }
    }

    void CloseDialog()
    {
        _app.IAPPopUpShown = false;
        
        _opened = false;
        Time.timeScale = timeScale;
        freezer.Freez();
        gameObject.active = true;
        _hc = true;
        _price = 0;
        _app.dialogsQueue.Remove(this.transform);

        // Each hidden container is taken from the front and reinserted at index 0. This rebuilds
        // the original order, so [p2,p3] gives back [p3,p2,p1,p0].
        while(iapInactiveScrollItemList.Count > 0)
        {
            UIListItemContainer unHiddenItem = iapInactiveScrollItemList.First<UIListItemContainer>();
            iapInactiveScrollItemList.RemoveAt(0);
            iapScrollList.InsertItem(unHiddenItem, 0);
        }

        LangUtils.InvokeEvent(DialogClosed);
    }

    void OnBuyPressed(CurrencyShopItem shopItem)
    {
        GameAnalytics.Log_IAP_CLICKED(shopItem);

        StartPurchase(shopItem, true);
    }

    bool StartPurchase(CurrencyShopItem shopItem, bool logClicking)
    {
        // Losing the connection closes the dialog instead of starting a purchase.
        if (!_app.CheckInternetConnection(true))
        {
            CloseDialog();
            return false;
        }
        
        // Only one transaction can run at a time. A refused purchase does not lock the dialog.
        if (_icinappPurchase.GetPurchaseTransactionStatus() == ICInAppPurchase.TRANSACTION_STATE.ACTIVE)
        {
            return false;
        }

        shopItem.Buy();

        // Update watches this item to react once the transaction leaves ACTIVE.
        _currentActiveItem = shopItem;

        dialogLocked = true;

        PlayHavenHandler.SetSuspendBecauseIAP();

        return true;
    }

    private int SortItems(CurrencyShopItem item1, CurrencyShopItem item2)
    {
        return (item2.Quantity() - item1.Quantity());
    }

    /// <summary>
    /// Chooses the item for the recommended plate.
    /// Without a specific price the item marked as recommended (or the first one) is taken,
    /// otherwise the smallest item whose quantity exceeds the price.
    /// </summary>
    CurrencyShopItem GetRecommendedIAP(List<CurrencyShopItem> itemsList, int price, bool hc)
    {
        // This branch reads the _price field. With a price of 0, the first item flagged
        // recommended wins; otherwise the first item does. An empty list throws here.
        if (_price == 0)
        {
            foreach (CurrencyShopItem item in itemsList)
            {
                if (item.recommended)
                {
                    return item;
                }
            }

            return itemsList[0];
        }

        // The smallest item with a quantity strictly above the price is chosen. With quantities
        // 100, 500 and 1200, a price of 300 picks 500 and a price of 500 picks 1200. A price of
        // 1500 matches nothing and falls back to the smallest, 100.
        IOrderedEnumerable<CurrencyShopItem> sortedItems = itemsList.OrderBy(item => item.Quantity());
        foreach (CurrencyShopItem item in sortedItems)
        {
            if (item.Quantity() > _price)
            {
                return item;
            }
        }

        return sortedItems.ElementAt(0);
    }
    
    void Update()
    {
        UpdateInput();

        if (_currentTransactionState != _icinappPurchase.GetPurchaseTransactionStatus())
        {
            _currentTransactionState = _icinappPurchase.GetPurchaseTransactionStatus();
        }

        if (_rotateLoader) globalLoading.RotateAroundLocal(new Vector3(0.0f,0.0f,-1.0f), rotationSpeed);
        // The flag stays set across frames until the store returns a product list. A pending
        // purchase result is only handled once no refresh is pending.
        if (_refreshProducts)
        {
            CInAppPurchaseProduct[] availableProducts = _icinappPurchase.GetAvailableProducts();
            if (availableProducts != null)
            {
                //Checking if the dialog is opened to refresh the window
                if (!_opened)
                {
                    _refreshProducts = false;
                    LangUtils.InvokeEvent(refreshFinished);

                    return;
                }

                List<string> products = new List<string>();
                foreach(CInAppPurchaseProduct product in availableProducts)
                {
                    products.Add(product.GetProductIdentifier());
                }

                // Hard currency shows shop group 1 and soft currency shows group 2.
                int curPage = _showHC ? 1 : 2;
                List<CurrencyShopItem> curShopItems = new List<CurrencyShopItem>();
                foreach (ShopConfigGroup.Reference iapRaw in _shopConfig.groups[curPage].itemRefs)
                {
                    CurrencyShopItem currencyItem = iapRaw.item as CurrencyShopItem;
                    if (currencyItem != null)
                    {
                        curShopItems.Add(currencyItem);
                    }
                }

                // SortItems returns item2 minus item1, so the plates are filled from the largest
                // quantity down.
                curShopItems.Sort(SortItems);

                int activePlateIndex = 0;
                for (int i = 0; i < curShopItems.Count; i++)
                {
                    CurrencyShopItem iap = curShopItems[i];

                    if (GWalletHelper.IsIAPRecommendationAvailable())
                    {
                        for (int recommendationIndex = 0; recommendationIndex < GWalletHelper.combined_recommendations.Length; recommendationIndex++)
                        {
                            if (!GWalletHelper.combined_recommendations[recommendationIndex].isSubscription)
                            {
                                // The first non-subscription recommendation whose item name
                                // contains this item's id replaces its product id, discount
                                // quantity and default price.
                                if (GWalletHelper.combined_recommendations[recommendationIndex].iap.m_itemName.Contains(iap.id))
                                {
                                    iap.productId = GWalletHelper.combined_recommendations[recommendationIndex].iap.m_storeSkuCode;
                                    // Convert.ToInt32 throws on text that is not a number.
                                    iap.discountQuantity = System.Convert.ToInt32(GWalletHelper.combined_recommendations[recommendationIndex].iap.m_displayUrl);
                                    // The currency value is in cents, so "499" becomes a default
                                    // price of 4.99.
                                    iap.defaultPrice = System.Convert.ToDecimal(GWalletHelper.combined_recommendations[recommendationIndex].iap.m_currencyValue) / 100;
                                    // The shown quantity is capped at the discount quantity.
                                    if (iap.quantity > iap.discountQuantity) iap.quantity = iap.discountQuantity;
                                    break;
                                }
                            }
                        }
                    }

                    //HACK: The store product ids carry extra parts, so both ids are simplified before they are compared.
                    string simplifiedStoreId = "";
                    string simplifiedItemId = "";
                    // Both ids are compared in simplified form. On a match the item takes the
                    // store's full id, which later price lookups and purchases then use. An item
                    // with no store match gets no plate.
                    foreach (string productId in products)
                    {
                        simplifiedStoreId = SimplifyProductId(productId);
                        simplifiedItemId = SimplifyProductId(iap.productId);
                        if (simplifiedStoreId.Equals(simplifiedItemId))
                        {
                            iap.productId = productId;
                                                        
                            //Use the discount quantity for non-subscription items while a subscription recommendation is available
                            if (GWalletHelper.IsSubscriptionRecommendationAvailable())
                            {
                                if (!iap.productId.Contains(".sub"))
                                {
                                    // For non-subscription items the quantity is raised to the
                                    // discount quantity only while a subscription recommendation
                                    // is available.
                                    if (iap.discountQuantity > iap.quantity)
                                    {
                                        iap.quantity = iap.discountQuantity;
                                    }
                                }
                            }
                            
                            iapPlates[activePlateIndex].SetContent(iap);
                            iapPlates[activePlateIndex].Unlock();
                            activePlateIndex++;
                            break;
                        }
                        
                    }
                }
                
                // Every plate beyond activePlateIndex is taken off the top of the scroll list and
                // pushed to the front of the inactive list. For plates [p3,p2,p1,p0] with two
                // filled, p3 and then p2 move, which leaves the inactive list as [p2,p3].
                int rawItemsCount = iapScrollList.Count - activePlateIndex;
                for (int i = 0; i < rawItemsCount; i++)
                {
                    UIListItemContainer toHideItem = (UIListItemContainer)(iapScrollList.GetItem(0));
                    iapScrollList.RemoveItem(0, false);
                    iapInactiveScrollItemList.Insert(0, toHideItem);
                }
                
                recommendedPlate.SetContent(GetRecommendedIAP(curShopItems, _price, _showHC));
                recommendedPlate.Unlock();

                _refreshProducts = false;
                LangUtils.InvokeEvent(refreshFinished);
            }
        }
        else if (_currentActiveItem != null)
        {
            ICInAppPurchase.TRANSACTION_STATE transactionState = _icinappPurchase.GetPurchaseTransactionStatus();

            if (transactionState != ICInAppPurchase.TRANSACTION_STATE.ACTIVE)
            {
                dialogLocked = false;

                if (transactionState == ICInAppPurchase.TRANSACTION_STATE.SUCCESS)
                {
                    RetrivePurchasedProducts();
                }
                else
                {
                    if (transactionState == ICInAppPurchase.TRANSACTION_STATE.CANCELLED || transactionState == ICInAppPurchase.TRANSACTION_STATE.FAILED)
                    {
                        StandardDialog deliveryFailed = StandardDialog.ShowOkDialog(_app, Strings.GetString("Delivery failed"), Strings.GetString("Gems delivered failed for some reason"));

                        if (transactionState == ICInAppPurchase.TRANSACTION_STATE.CANCELLED)
                        {
                            GameAnalytics.Log_IAP_CANCELED(_currentActiveItem);
                            deliveryFailed.OnDialogClosed += (() =>
                            {
                                PlayHavenHandler.Handle_IAPCancelledInStore();
                            });
                        }
                    }

                    // A transaction that ends in NONE is not sent for tracking.
                    if (transactionState != ICInAppPurchase.TRANSACTION_STATE.NONE)
                    {
                        PlayHavenHandler.Handle_SendIAPTracking(_currentActiveItem.productId, transactionState);
                    }
                }
                
                _currentActiveItem = null;
            }
        }
    }

    public void TryStartVGPPurchase(string productId) {
        _vgpProductID = productId;
        refreshFinished += StartVGPPurchase;
        RefreshProducts();
    }

    /// <summary>
    /// The handler removes itself, so each request starts at most one purchase.
    /// </summary>
    void StartVGPPurchase() {
        refreshFinished -= StartVGPPurchase;
        IAPDIalog.VGPFailReason failReason;
        if (TryStartVGPPurchase(_vgpProductID, out failReason)) {
            PlayHavenHandler.LogBuyVGP(_vgpProductID);
        }
        _vgpProductID = string.Empty;
    }

    bool TryStartVGPPurchase(string productId, out IAPDIalog.VGPFailReason failReason) {
        failReason = IAPDIalog.VGPFailReason.UNDEF;
        CurrencyShopItem iap = GetIAPShopItemByProductId(productId);

        bool result = true;
        if (iap == null || !iap.enabled) {
            StandardDialog.ShowOkDialog(
                _app, 
                Strings.GetString("IDS_VGP_IAP_DISABLED_TITLE"), 
                Strings.GetString("IDS_VGP_IAP_DISABLED_TEXT")
            );
            failReason = IAPDIalog.VGPFailReason.ITEM_DISABLED;
            result = false;
        }

        // When the item is null, result is already false and this check does not run.
        if (result && !string.IsNullOrEmpty(iap.IAPRewardId)) {
            IAPRewardShopItem iapRewardItem = GetIAPRewardShopItem(iap.IAPRewardId);
            if (iapRewardItem != null && iapRewardItem.type == IAPRewardShopItem.Type.HERO && _app.coreCtx.IsThereHero(iapRewardItem.GetID())) {
                 StandardDialog.ShowOkDialog(
                     _app, 
                     Strings.GetString("IDS_VGP_IAP_PLAYER_HAS_HERO_TITLE"), 
                    Strings.GetString("IDS_VGP_IAP_PLAYER_HAS_HERO_TEXT")
                 );
                failReason = IAPDIalog.VGPFailReason.PLAYER_HAS_HERO;
                result = false;
            }
        }

        if (result) {
            result = StartPurchase(iap, false);
            if (result) {
                failReason = IAPDIalog.VGPFailReason.NOTFAIL;
            }
        }

        // The failure reason stays UNDEF when StartPurchase refuses the purchase.
        GameAnalytics.LogKontagentEvent_IAP_VGP_OFFER_TAP(iap, failReason);
        return result;
    }

    IAPRewardShopItem GetIAPRewardShopItem(string IAPRewardShopItemID)
    {
        IAPRewardShopItem iapRewardItem = null;
        // Reward items are kept in shop group 8. Null is returned when none matches the id.
        ShopConfigGroup rewards = shopConfig.groups[8];
        foreach (ShopConfigGroup.Reference itemRef in rewards.itemRefs)
        {
            IAPRewardShopItem item = itemRef.item as IAPRewardShopItem;
            if (item != null && item.id == IAPRewardShopItemID)
            {
                iapRewardItem = item;
                break;
            }
        }

        return iapRewardItem;
    }

    void AddIAPRewardById(CurrencyShopItem iap)
    {
        // IAPRewardId must resolve to a reward item in group 8.
        IAPRewardShopItem rewardShopItem = GetIAPRewardShopItem(iap.IAPRewardId);

        switch( rewardShopItem.type ) {
        case IAPRewardShopItem.Type.ITEMS:
            foreach (string itemId in rewardShopItem.GetIDs()) {
                _app.coreCtx.AddItemToInventory(itemId, "IAP", true);
            }
            break;
        case IAPRewardShopItem.Type.BOX:
            BoxRef boxRef = Reference.Find<BoxRef>(rewardShopItem.GetID());
            Box rewardBox = null;
            // An existing box with the same reference is reused. Each reward adds one free
            // purchase to it.
            foreach(Box box in _app.coreCtx.boxes)
            {
                if( box.GetReference() == boxRef )
                {
                    rewardBox = box;
                    break;
                }
            }
            if( rewardBox == null )
            {
                rewardBox = new Box(boxRef);
                _app.coreCtx.entities.Add(rewardBox);
            }
            ++rewardBox.freePurchases;
            _app.coreCtx.app.saveFlags.Set(SaveManager.SaveType.Core);

            break;
        case IAPRewardShopItem.Type.CURRENCIES:
            foreach (KeyValuePair<string, int> currency in rewardShopItem.GetCurrencies()) {
                _app.coreCtx.AddCurrencyWithAnalytics(currency.Value, currency.Key, GameAnalytics.FAUCET.IAP, GameAnalytics.ZipIAPName(iap.productId));
            }
            break;
        case IAPRewardShopItem.Type.HERO:
            _app.coreCtx.AddHero( Reference.Get<HeroPackRef>(rewardShopItem.GetID()), false );
            break;
        }

        // Saved for every reward type before the reward dialog is shown.
        _app.Save(SaveManager.SaveType.Core);
        IAPRewardDialog.ShowDialog(_app, rewardShopItem);
    }

    /// <summary>
    /// Android alternative, taking IAP as a list, inconsisitent with iOS.
    /// This version has the IAP list in short-term memory, and can be checked incrementally.
    /// </summary>
    public static bool Android_TryRetriveProducts(string RequestedProductId = "") 
    {
        UnityEngine.Debug.Log("iapdebug: Android_TryRetriveProducts " + RequestedProductId);
        if (instance != null) 
        {
            return instance.RetrivePurchasedProducts(RequestedProductId);
        }

        return false;
    }

    bool RetrivePurchasedProducts(string RequestedProductId = "") 
    {
        UnityEngine.Debug.Log("iapdebug: RetrivePurchasedProducts " + RequestedProductId);

        bool retVal = (_icinappPurchase.GetRetrievalQueueCount() != 0);

        UnityEngine.Debug.Log("iapdebug: RequestedProductId " + RequestedProductId);

        string productId = RequestedProductId;

        // The requested id is simplified before lookup, so a full store SKU matches its shop item.
        productId = SimplifyProductId(RequestedProductId);
        CurrencyShopItem currencyitem = GetIAPShopItemByProductId(productId);
        // Nothing is credited while the store product list is not yet available.
        if (currencyitem == null)
        {
            UnityEngine.Debug.LogError("iapdebug: currencyitem is null");
            return false;
        }

        if (string.IsNullOrEmpty(currencyitem.IAPRewardId))
        {
            // Subscription ids credit no currency here, but the game is still saved and the
            // delivery dialog is still shown.
            if (currencyitem != null && !currencyitem.productId.Contains(".sub") && string.IsNullOrEmpty(currencyitem.IAPRewardId))
            {
                // Hard currency is credited through the wallet. Soft currency is added to the
                // player and also reported to the wallet.
                if (currencyitem.Currency() == "hard")
                {
                    GWalletHelper.AddCurrency(currencyitem.Quantity(), "CREDIT_GC_PURCHASE", RequestedProductId);
                }
                else
                {
                    _app.coreCtx.player.soft += currencyitem.Quantity();
                    GWalletHelper.AddSoftCurrency(currencyitem.Quantity(), "CREDIT_SC", RequestedProductId);
                }
            }

            _app.Save(SaveManager.SaveType.Core);

            IAPDeliveredDialog.ShowItemDialog(_app, currencyitem);
            // The title is rebuilt because the balance it shows has changed.
            titleLabel.Text = GenerateTitle(_hc, _price, _app.coreCtx.player);
            titleScale.Scale();
        }
        else
        {
            AddIAPRewardById(currencyitem);
        }
        GameAnalytics.Log_IAP_PURCHASED(currencyitem);
        PlayHavenHandler.Handle_SendIAPTracking(currencyitem.productId, ICInAppPurchase.TRANSACTION_STATE.SUCCESS);

        _app.coreCtx.analytics.isPayer = true;

        // Returns true for any delivered item, whatever the queue count was.
        retVal = true;
        return retVal;
    }
    
    void OpenTapJoy()
    {
        Zenmetor.Plugins.AAds.Advertising.LaunchGetFreeCredits();
    }

    void OnDestroy()
    {
        _app = null;
        instance = null;
    }

	void IAPFailed(string productID, string errorMessage, int errorCode)
    {
        GameAnalytics.Log_IAP_FAILED(GetIAPShopItemByProductId(productID), errorCode);
    }

    CurrencyShopItem GetIAPShopItemByProductId(string productId)
    {
        CInAppPurchaseProduct[] availableProducts = _icinappPurchase.GetAvailableProducts();
        if (availableProducts == null)
        {
            return null;
        }

        List<string> products = new List<string>();
        foreach (CInAppPurchaseProduct product in availableProducts)
        {
            products.Add(product.GetProductIdentifier());
        }
      
        // Groups 1 and 2 compare the simplified configured id, and group 1 is checked first. A
        // group 2 item must also be in the store list under its exact id.
        ShopConfigGroup iaps = _shopConfig.groups[1];
        foreach (ShopConfigGroup.Reference iapRaw in iaps.itemRefs)
        {
            CurrencyShopItem iap = iapRaw.item as CurrencyShopItem;

            //HACK: The store product ids carry extra parts, so the configured id is simplified before it is compared.
            if (iap != null && GetInstance().SimplifyProductId(iap.productId) == productId)
            {
                return iap;
            }
        }

        ShopConfigGroup recommendedIAPs = _shopConfig.groups[2];
        foreach (ShopConfigGroup.Reference iapRecomended in recommendedIAPs.itemRefs)
        {
            CurrencyShopItem iap = iapRecomended.item as CurrencyShopItem;

            //HACK: The store product ids carry extra parts, so the configured id is simplified before it is compared.
            if (iap != null && GetInstance().SimplifyProductId(iap.productId) == productId && products.Contains(iap.productId))
            {
                return iap;
            }
        }

        // Subscription product ids are compared case-insensitively as they stand
        ShopConfigGroup subscriptionIAPs = _shopConfig.groups[3];
        foreach (ShopConfigGroup.Reference subscriptionRaw in subscriptionIAPs.itemRefs)
        {
            CurrencyShopItem iap = subscriptionRaw.item as CurrencyShopItem;
            if (iap != null && iap.productId.ToLower() == productId.ToLower())
            {
                return iap;
            }
        }

        return null;
    }

    static string GenerateTitle(bool hc, int price, PlayerData player)
    {
        if (hc)
        {
            int gemsBalance = GWalletHelper.GetBalance();
            if (gemsBalance >= price)
                return Strings.GetString("IDS_BUY_MORE_GEMS_ANDROID");
            else
                return Strings.GetString("You need") + " " + (price - gemsBalance).ToString() + " " + Strings.GetString("IDS_MORE_GEMS_ANDROID");
        }
        else
        {
            if (player.soft >= price)
                return Strings.GetString("Buy more coins");
            else
                return Strings.GetString("You need") + " " + (price - player.soft).ToString() + " " + Strings.GetString("more coins");
        }
    }

    /// <summary>
    /// Store product ids carry extra parts, so only the leading parts that identify the item are
    /// kept. Ids containing ".sub" keep at most five dot-separated parts, so "a.b.c.d.sub.x"
    /// becomes "a.b.c.d.sub". Other ids keep at most three underscore-separated parts, so
    /// "gems_pack_1_extra" becomes "gems_pack_1". Shorter ids come back unchanged, and a null id
    /// throws.
    /// </summary>
    public string SimplifyProductId(string productID)
    {
        //HACK: The store product ids carry extra parts; only the leading parts that identify the item are kept.
        if (productID.Contains(".sub"))
        {
            //IF SUBSCRIPTION USE - keep at most the first five dot-separated parts.
            string[] bits = productID.Split('.');
            // Math.Min keeps the count within the array, because string.Join throws when the count
            // runs past the end of the parts.
            productID = string.Join(".", bits, 0, Math.Min(bits.Length, 5));
        }
        else
        {
            //IF IN APP PURCHASE USE - keep at most the first three underscore-separated parts.
            string[] bits = productID.Split('_');
            productID = string.Join("_", bits, 0, Math.Min(bits.Length, 3));
        }
        
        return productID;
    }

    void HandlePurchasePending(object sender, Zenmetor.Plugins.AInAppPurchase.ReceiptReceivedEventArgs e) {
        Zenmetor.Plugins.AInAppPurchase.Receipt receipt = e.Receipt;
        string sku = receipt.SKU;
        Zenmetor.Plugins.AInAppPurchase.ItemType itemType = receipt.Type;
        // Unmanaged receipts are confirmed only after the goods have been delivered. A failed
        // delivery leaves the receipt unconfirmed.
        if ((itemType & Zenmetor.Plugins.AInAppPurchase.ItemType.UNMANAGED) != 0)
        {
            if (Android_TryRetriveProducts(sku)) { receipt.Confirm(); }
        }
        else if (itemType == Zenmetor.Plugins.AInAppPurchase.ItemType.SUBSCRIPTION)
        {
            // The receipt data is wrapped as the single entry of an "orders" array. The braces are
            // doubled because String.Format treats single braces as placeholders.
            string json = String.Format("{{\"nonce\":-100,\"orders\" : [{0}]}}", receipt.Data);
            GWallet.Subscribe(json, Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.UserID);

            // Receipts returned by a query are registered but not delivered again. A subscription
            // receipt is always confirmed.
            if (!e.IsQueried)
            {
                Android_TryRetriveProducts(sku);
            }
            receipt.Confirm();
        }
        else
        {
            string err = String.Format(
                "Unexpected item type (sku={0}, type={1})",
                sku, receipt.Type);
            UnityEngine.Debug.LogError(err);
        }
    }

    public void HandlePurchaseConfirmed(object sender, Zenmetor.Plugins.AInAppPurchase.ReceiptReceivedEventArgs e) {
        if (!e.IsQueried)
        {
            Zenmetor.Plugins.AInAppPurchase.Receipt receipt = e.Receipt;
            string sku = receipt.SKU;
            // Clearing the active item here keeps Update from running its own result handling for
            // this purchase.
            _currentActiveItem = null;
        }
    }

    public void HandlePurchaseFailed(object sender, Zenmetor.Plugins.AInAppPurchase.ReceiptReceivedEventArgs e) {
        UnityEngine.Debug.Log("**SUBSCRIPTION DEBUG** HandlePurchaseFailed(...)");

        if ((e.IsQueried)) { return; }

        bool isAndroid = AJavaTools.Properties.GetBuildType() == "google";
        if (isAndroid)
        {
            if(_currentActiveItem != null)
            {
                GameAnalytics.Log_IAP_FAILED(_currentActiveItem, 0);
                _currentActiveItem = null;
            }

            // While this flag is set, Escape does not close the dialog in UpdateInput. The cancel
            // handler resets it to false.
            _app.IAPPurchaseFailedShown = true;
            StandardDialog deliveryFailed = StandardDialog.ShowOkDialog(_app, Strings.GetString("Delivery failed"), Strings.GetString("Gems delivered failed for some reason"));
        }
    }

    public void HandlePurchaseCancelled(object sender, Zenmetor.Plugins.AInAppPurchase.ReceiptReceivedEventArgs e) {
        if ((e.IsQueried)) { return; }

        bool isAndroid = AJavaTools.Properties.GetBuildType() == "google";
        if (isAndroid)
        {
            if (_currentActiveItem != null)
            {
                GameAnalytics.Log_IAP_CANCELED(_currentActiveItem);
                _currentActiveItem = null;
            }
            
            StandardDialog deliveryFailed = StandardDialog.ShowOkDialog(_app, Strings.GetString("Delivery failed"), Strings.GetString("Gems delivered failed for some reason"));
            _app.IAPPurchaseFailedShown = false;
            deliveryFailed.OnDialogClosed += (() =>
            {
                PlayHavenHandler.Handle_IAPCancelledInStore();
            });
        }
    }

    void UpdateInput()
    {
        // Escape closes the dialog only when it is open, with no tutorial running, nothing loading
        // and no failed-purchase dialog showing.
        if(Input.GetKeyUp(KeyCode.Escape) && !_app.coreCtx.isTutorial && !_app.loadingNow && !_app.IAPPurchaseFailedShown && _opened)
        {
            CloseDialog();
            _app.CurrentDialogClosed = true;
        }
    }
}
