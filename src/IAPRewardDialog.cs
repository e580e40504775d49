/*
 * Fills the reward dialog for a purchased bundle according to the bundle's type: a box, one or
 * more items, a hero pack, or a set of currencies. A single reward is instantiated under
 * ItemAnchor. A multi-entry reward hides that anchor and adds up to three views to the aligner,
 * and the label tells how many more were left out. After the switch the main label is copied to
 * its shadow and the in-animation starts; closing runs the out-animation before CloseDialogImpl.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class IAPRewardDialog : AbstractClosableButtonsDialog
{    
	public UIAnimationCurves CurvesBackgroundIn;
	public UIAnimationCurves CurvesContentIn;
    
    public Transform ItemAnchor;
    public UISpritesAlligner multipleItemView;
    
    public SpriteText ItemLabel;
    public SpriteText ItemLabelShadow;
    
	/// <summary>
	/// Unlike the other dialogs' show helpers, this one returns nothing, so callers get no
	/// reference to subscribe to the dialog.
	/// </summary>
	public static void ShowDialog(App app, IAPRewardShopItem iapRewardShopItem)
	{
		IAPRewardDialog dlg = AbstractDialog.ShowDialog(app, "IAPRewardDialog") as IAPRewardDialog;
		dlg.Initialize(iapRewardShopItem);
	}
    
    protected override string GetPrefabName()
    {
        return "IAPRewardDialog";
    }
    
    private void Initialize(IAPRewardShopItem iapRewardShopItem)
    {
        switch(iapRewardShopItem.type)
        {
            case IAPRewardShopItem.Type.BOX:
                // A box reward is a single ID; its reference both builds the view and supplies the
                // label text.
                BoxRef boxRef = Reference.Find<BoxRef>(iapRewardShopItem.GetID());
                ReferenceView.Create(boxRef, ItemAnchor);
                ItemLabel.Text = boxRef.name;
                break;
                
            case IAPRewardShopItem.Type.ITEMS:
                // With exactly one ID, a full ItemView is parented to ItemAnchor at its local
                // origin. Zero IDs fall to the else branch, which hides the anchor, adds nothing
                // and clears the label.
                if(iapRewardShopItem.GetIDs().Count == 1)
                {
                    IItemRef item = Reference.FindIItemRef(iapRewardShopItem.GetID());
                    GameObject go = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "ItemView");
                    go.transform.parent = ItemAnchor;
                    go.transform.localPosition = Vector3.zero;
                    ItemView itemView = go.GetComponent<ItemView>();
                    itemView.SetIItemRef(item, _app.uiCtx);
                    ItemLabel.Text = item.GetItemRef().name;
                }
                else
                {
                    // The anchor is hidden because multiple items go into the aligner instead. The
                    // views are capped at three: for 5 IDs the loop adds three and stops, and the
                    // label below is formatted with 5 - 3 = 2. For 2 or 3 IDs every ID is shown
                    // and the label is empty.
                    UnityUtils.SetVisible(ItemAnchor.gameObject, false);
                    int count = 0;
                    foreach(string itemId in iapRewardShopItem.GetIDs())
                    {
                        IItemRef item = Reference.FindIItemRef(itemId);
                        GameObject go = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "ItemView");
                        multipleItemView.AddObject(go);
                        ItemView itemView = go.GetComponent<ItemView>();
                        itemView.SetIItemRef(item, _app.uiCtx);
                        ++count;
                        if(count >= 3)
                        {
                            break;
                        }
                    }
                    if(iapRewardShopItem.GetIDs().Count > 3)
                    {
                        ItemLabel.Text = Zenmetor.Localization.Strings.GetStringFormat("IDS_IAPREWARDDIALOG_MORE_ITEMS", iapRewardShopItem.GetIDs().Count - 3);
                    }
                    else
                    {
                        ItemLabel.Text = string.Empty;
                    }
                }
                break;
                
            case IAPRewardShopItem.Type.HERO:
                HeroPackRef heroPackRef = Reference.Find<HeroPackRef>(iapRewardShopItem.GetID());
                // A hero pack is resolved in two steps: the pack reference names the class hero,
                // and the class hero's reference drives both the portrait and the label.
                ClassHeroRef classHeroRef = Reference.Find<ClassHeroRef>(heroPackRef.heroRef);
                GameObject heroGO = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "HeroesPortraits/HeroPortrait");
                heroGO.transform.parent = ItemAnchor;
                heroGO.transform.localPosition = Vector3.zero;
                HeroPortraitStd heroPortrait = heroGO.GetComponent<HeroPortraitStd>();
                heroPortrait.SetContent(classHeroRef);
                ItemLabel.Text = classHeroRef.name;
                break;
                
            case IAPRewardShopItem.Type.CURRENCIES:
                // Currencies follow the same three-view cap as multiple items, walking the entries
                // in the order GetCurrencies enumerates them. Each view gets the currency
                // reference and its amount, and the "more" label counts the entries beyond three.
                UnityUtils.SetVisible(ItemAnchor.gameObject, false);
                int shownCurrencies = 0;
                foreach(KeyValuePair<string, int> kvp in iapRewardShopItem.GetCurrencies())
                {
                    BaseCurrencyRef currency = Reference.Find<BaseCurrencyRef>(kvp.Key);
                    GameObject go = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "CurrencyViewSimple");
                    multipleItemView.AddObject(go);
                    CurrencyViewSimple currencyView = go.GetComponent<CurrencyViewSimple>();
                    currencyView.SetCurrency(currency, kvp.Value);
                    ++shownCurrencies;
                    if(shownCurrencies >= 3)
                    {
                        break;
                    }
                }
                if(iapRewardShopItem.GetCurrencies().Count > 3)
                {
                    ItemLabel.Text = Zenmetor.Localization.Strings.GetStringFormat("IDS_IAPREWARDDIALOG_MORE_CURRENCY", iapRewardShopItem.GetCurrencies().Count - 3);
                }
                else
                {
                    ItemLabel.Text = string.Empty;
                }
                break;
        }
        // Runs after the switch, whichever case ran, so the shadow label carries the same text as
        // the main label.
        ItemLabelShadow.Text = ItemLabel.Text;
        StartAnimationIn();
    }
    
    public override void CloseDialog()
    {
        StartAnimationOut();
    }
    
    private void StartAnimationIn()
    {
        UIActionUtils.StartDialogAnimationIn(CurvesBackgroundIn, CurvesContentIn);    
    }
    
    private void StartAnimationOut()
    {
        // The out-animation's delegate performs the real close, so CloseDialog only starts the
        // animation.
        UIActionUtils.StartDialogAnimationOut(CurvesBackgroundIn, CurvesContentIn, delegate {
            CloseDialogImpl();
        });
    }
}
