using UnityEngine;

/// <summary>
/// The player's gems (hard currency) as the wallet keeps them, and the wallet's purchase
/// recommendations. Soft currency lives in PlayerData; its moves are only mirrored here.
/// </summary>
public static class GWalletHelper
{
	/// <summary>
	/// A store product the wallet recommends, possibly a subscription.
	/// </summary>
	public class Recommendation
	{
		public class IAP
		{
			public string m_itemName;
			public string m_storeSkuCode;
			/// <summary>
			/// Quantity given by the recommended offer.
			/// </summary>
			public string m_displayUrl;
			/// <summary>
			/// Price in cents.
			/// </summary>
			public string m_currencyValue;
		}

		public bool isSubscription;
		public IAP iap;
	}

	private const string HARD_BALANCE_KEY = "GWallet.hard";
	private const string SOFT_BALANCE_KEY = "GWallet.soft";

	/// <summary>
	/// Recommendations received from the wallet; none until it sends some.
	/// </summary>
	public static Recommendation[] combined_recommendations = new Recommendation[0];

	public static int GetBalance()
	{
		return PlayerPrefs.GetInt(HARD_BALANCE_KEY, 0);
	}

	/// <summary>
	/// Credits gems; type and description say why (e.g. "CREDIT_IN_GAME_AWARD").
	/// </summary>
	public static void AddCurrency(int amount, string type, string description)
	{
		PlayerPrefs.SetInt(HARD_BALANCE_KEY, GetBalance() + amount);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Debits gems; the caller has checked the balance.
	/// </summary>
	public static void SubtractCurrency(int amount, string type, string description)
	{
		PlayerPrefs.SetInt(HARD_BALANCE_KEY, GetBalance() - amount);
		PlayerPrefs.Save();
	}

	public static void AddSoftCurrency(int amount, string type, string description)
	{
		PlayerPrefs.SetInt(SOFT_BALANCE_KEY, PlayerPrefs.GetInt(SOFT_BALANCE_KEY, 0) + amount);
		PlayerPrefs.Save();
	}

	public static void SubtractSoftCurrency(int amount, string type, string description)
	{
		PlayerPrefs.SetInt(SOFT_BALANCE_KEY, PlayerPrefs.GetInt(SOFT_BALANCE_KEY, 0) - amount);
		PlayerPrefs.Save();
	}

	public static bool IsIAPRecommendationAvailable()
	{
		foreach (var r in combined_recommendations)
			if (!r.isSubscription)
				return true;
		return false;
	}

	public static bool IsSubscriptionRecommendationAvailable()
	{
		foreach (var r in combined_recommendations)
			if (r.isSubscription)
				return true;
		return false;
	}
}
