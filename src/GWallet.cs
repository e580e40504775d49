using LitJson;
using UnityEngine;

/// <summary>
/// The wallet service the gems (hard currency) are kept in.
/// </summary>
public static class GWallet
{
	/// <summary>
	/// Orders of subscriptions the wallet has taken, separated by commas.
	/// </summary>
	private const string SUBSCRIPTION_ORDERS_KEY = "GWallet.subscriptionOrders";

	/// <summary>
	/// Hands a subscription's orders (JSON) to the wallet for the given user: each order it has not
	/// taken yet credits the gems of the subscribed store item.
	/// </summary>
	public static void Subscribe(string json, string userId)
	{
		JsonData orders = JsonMapper.ToObject(json)["orders"];
		for (int i = 0; i < orders.Count; i++)
		{
			string orderId = (string)orders[i]["orderId"];
			string productId = (string)orders[i]["productId"];
			string taken = PlayerPrefs.GetString(SUBSCRIPTION_ORDERS_KEY);
			if (System.Array.IndexOf(taken.Split(','), orderId) >= 0)
			{
				continue;
			}

			foreach (ShopConfigGroup.Reference itemRef in IAPDIalog.GetInstance().shopConfig.groups[3].itemRefs)
			{
				CurrencyShopItem item = itemRef.item as CurrencyShopItem;
				if (item != null && item.productId == productId)
				{
					GWalletHelper.AddCurrency(item.Quantity(), "CREDIT_SUBSCRIPTION", "Subscription order " + orderId + " of user " + userId);
				}
			}
			PlayerPrefs.SetString(SUBSCRIPTION_ORDERS_KEY, taken.Length > 0 ? taken + "," + orderId : orderId);
			PlayerPrefs.Save();
		}
	}
}
