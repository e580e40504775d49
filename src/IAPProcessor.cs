using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Connects the IAP dialog to the billing plugin: set up with the dialog and the store key, it
/// hands the plugin the products of the dialog's store, and again whenever the dialog asks for a
/// refresh (clearing the plugin's isProductListInitialized); the dialog takes the plugin's purchase
/// events itself.
/// </summary>
public class IAPProcessor : MonoBehaviour
{
	/// <summary>
	/// Store groups holding the in-app purchases: hard currency, soft currency (recommended) and
	/// subscriptions.
	/// </summary>
	private static readonly int[] IAP_GROUPS = { 1, 2, 3 };

	private IAPDIalog _dialog;

	/// <summary>
	/// The key is the store's licence key; the billing plugin here takes none, so it is not kept.
	/// </summary>
	public void Init(IAPDIalog dialog, string key)
	{
		_dialog = dialog;
		RequestProducts();
	}

	void Update()
	{
		if (_dialog != null && !ICInAppPurchase.GetInstance().isProductListInitialized)
		{
			RequestProducts();
		}
	}

	private void RequestProducts()
	{
		List<string> productIds = new List<string>();
		foreach (int group in IAP_GROUPS)
		{
			if (group >= _dialog.shopConfig.groups.Count)
			{
				continue;
			}
			foreach (ShopConfigGroup.Reference itemRef in _dialog.shopConfig.groups[group].itemRefs)
			{
				IAPShopConfigItem item = itemRef.item as IAPShopConfigItem;
				if (item != null)
				{
					productIds.Add(item.productId);
				}
			}
		}
		ICInAppPurchase.GetInstance().RequestProductData(productIds);
	}
}
