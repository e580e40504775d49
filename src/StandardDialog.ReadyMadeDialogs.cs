/*
 * Static helpers that build common dialogs on top of StandardDialog.ShowDialog. Each helper
 * assembles a list of DialogButtonData, picks localized texts and passes them on with a
 * close-button flag. The sell and purchase helpers also change player currency. SellAttemptDialog
 * credits soft currency and removes the item only when its Sell button is pressed. CanBuyDialog
 * checks a balance, can debit it at once, and opens IAPDIalog when funds fall short. Callers get
 * either the created dialog or a bool telling whether the purchase may go ahead.
 */
using System;
using UnityEngine;
using Zenmetor.Localization;
using System.Collections.Generic;

public partial class StandardDialog
{
    public static StandardDialog ShowOkDialog(App app, string title, string text)
    {	
        List<DialogButtonData> buttonsData = new List<DialogButtonData>();
        buttonsData.Add(new DialogButtonData("ok", Strings.GetString("Ok"),CustomButton.Colour.GREEN,CustomButton.Size.large));

        return StandardDialog.ShowDialog (app, buttonsData, title, text, false);
    }
	
	public static StandardDialog ShowSmallOkDialog(App app, string title, string text)
    {	
        List<DialogButtonData> buttonsData = new List<DialogButtonData>();
        buttonsData.Add(new DialogButtonData("ok", Strings.GetString("Ok"),CustomButton.Colour.GREEN,CustomButton.Size.large));

        // Same as ShowOkDialog except that useSmallPrefab is true, which makes ShowDialog load the
        // StandardDialogSmall prefab instead.
        return StandardDialog.ShowDialog (app, buttonsData, title, text, false, true);
    }

    public static void SellAttemptDialog(CoreContext _coreCtx, MetaItem metaItem, Action postSellHandler)
    {
		// Items without the OWNED state get no dialog at all, so nothing can be sold.
		if(metaItem.state.Has(MetaItem.State.OWNED))
		{
	        // The item is captured here because the Sell handler sets metaItem.item to null before
	        // it removes the entity, so the entity must be reached through this local.
	        Item itemToSell = metaItem.item;
			Debug.Log("ItemPrice = " + metaItem.itemRef.price);
			float sellPrice = 0f;
			// Hard-priced items are converted to soft first, and the result is then scaled and
			// rounded up. For example, price 3 with hardToSoftMultiplyer 10 and
			// softSellPriceMultiplyer 0.25 gives ceil(7.5) = 8 coins.
			if(metaItem.itemRef.currency == "hard")
			{
				sellPrice = metaItem.itemRef.price * _coreCtx.app.conf.shopConfig.hardToSoftMultiplyer;
			}
			else
			{
				sellPrice = metaItem.itemRef.price;
			}
			
			sellPrice = Mathf.Ceil(sellPrice * _coreCtx.app.conf.shopConfig.softSellPriceMultiplyer);
			
			StandardDialog.ShowDialog(_coreCtx.app
			    ,new List<DialogButtonData>(){
					new DialogButtonData("BtnSell", Strings.GetString("Sell"), delegate(){
						// sellPrice is already whole after Mathf.Ceil, so the int cast only
						// changes its type for the currency field and the analytics call.
						_coreCtx.player.soft +=  (int)sellPrice;
						GameAnalytics.Log_ITEM_SOLD(metaItem.itemRef, metaItem.item.ownerId, (int)sellPrice);
						metaItem.item = null;
						_coreCtx.entities.Remove<Item>(itemToSell);
						
						// Invoke "postSellHandler" event method
						if(null != postSellHandler) 
							LangUtils.InvokeEvent(postSellHandler);
						})
					,new DialogButtonData("BtnCancel", Strings.GetString("Cancel"), delegate(){})
					}
			    ,Strings.GetString("Sell This Item?")
			    ,string.Format(Strings.GetString("Would you like to sell {0}{1}[#] for RGBA(1,1,0,1){2}[#] Coins?"),
			                    itemToSell.GetEZColorCode(_coreCtx.app),
							    new ItemProperties(itemToSell,_coreCtx).GetFullItemNameLocalized(false),
								sellPrice)
				,true);
		}
    }
	
	public static void OkCancelDialog(App app, string caption, string message, Action okHandler, Action cancelHandler)
	{
        StandardDialog.ShowDialog(app
            ,new List<DialogButtonData>(){
				new DialogButtonData("BtnOk", Strings.GetString("Ok"), delegate(){LangUtils.InvokeEvent(okHandler);})
				,new DialogButtonData("BtnCancel", Strings.GetString("Cancel"), delegate(){LangUtils.InvokeEvent(cancelHandler);})
				}
            ,caption
            ,message
			,true);
	}

    public static bool CanBuyDialog(App app, bool hard, int price, string purchase_info)
    {
        // Shortcut that always debits when the balance is enough.
        return CanBuyDialog(app, hard, price, true, purchase_info);
    }
	
    /// <summary>
    /// Returns true when the balance covers price, and a price equal to the balance passes. When
    /// takeMoney is set, the debit happens here, before the caller delivers anything. For example,
    /// 50 soft and a soft price of 80 calls IAPDIalog.Show(false, 80) and returns false.
    /// </summary>
    public static bool CanBuyDialog(App app, bool hard, int price, bool takeMoney, string purchase_info)
    {
        PlayerData playerData = app.coreCtx.player;

        bool dialogShown = false;
        if (hard && price > GWalletHelper.GetBalance())
        {
            dialogShown = true;
        }
        else if (!hard && price > playerData.soft)
        {
            dialogShown = true;
        }

        if (hard && !dialogShown)
        {
            if (takeMoney) GWalletHelper.SubtractCurrency(price, "DEBIT_IN_APP_PURCHASE", purchase_info);
        }
        else if (!hard && !dialogShown)
        {
            if (takeMoney)
            {
                // Soft currency is lowered in player data and also reported to GWalletHelper,
                // while hard currency is debited only through GWalletHelper, which also supplies
                // its balance.
                playerData.soft -= price;
                GWalletHelper.SubtractSoftCurrency(price, "DEBIT_SC", purchase_info);
            }
        }

        if (dialogShown)
        {
            if (hard) IAPDIalog.Show(true, price);
            else IAPDIalog.Show(false, price);
        }

        return !dialogShown;
    }
    
    /// <summary>
    /// Check wheter player has specified amount of specified currency and show corresponding dialog if not.
    /// </summary>
    /// <param name="app"></param>
    /// <param name="amount"></param>
    /// <param name="currencyId"></param>
    /// <returns></returns>
    public static bool CanSpendCurrencyDialog(App app, int amount, string currencyId)
    {
        PlayerData playerData = app.coreCtx.player;
        
        bool result = true;
        
        // This only checks: nothing is deducted, and an amount equal to the balance passes.
        if (amount > playerData.GetCurrency(currencyId))
        {
            result = false;
            NotEnoughtCurrencyDialog.ShowDialog(app, Reference.Find<BaseCurrencyRef>(currencyId));
        }
        
        return result;
    }
	
	public static StandardDialog ShowStayLeaveDialog(App app, bool isInEvent)
	{
        // The app-wide flag is set before the dialog is built and is not cleared by this method.
        app.stayOrLeaveDialogShown = true;

		List<DialogButtonData> buttonsData = new List<DialogButtonData>();
		buttonsData.Add( new DialogButtonData( "leave",Strings.GetString( "Leave Now" ),CustomButton.Colour.SEA,  CustomButton.Size.wide ) );
		buttonsData.Add(new DialogButtonData("stay", Strings.GetString("Stay"), CustomButton.Colour.GREEN, CustomButton.Size.wide));
		
		string text = string.Empty;
		if(isInEvent)
		{
			text = Strings.GetString("IDS_LEVAE_EVENT_BATTLE");
		}
		else
		{
			text = Strings.GetString("If you leave now, you will lose all of the items and coins you've collected!");
		}
		
		// The close button stays off the UI layer, so the dialog offers only the leave and stay
		// buttons.
		return ShowDialog(app,buttonsData,Strings.GetString("Are you sure?"), text, false);
	}
}
