/*
 * Fills a floating loot popup for an item, a currency, or coins and gems. Each setter picks a
 * texture, a caption and a rarity tint, and a missing texture stops it before the caption and tint
 * change.
 */
using UnityEngine;

public class LootView : UIFloating
{
	public SlicedSprite background;
	public PackedSprite runicBackground;
	public GameObject runicShine;

	public SimpleSprite image;

	public void SetItem(IItemRef iitemRef)
	{
		// A runic item is shown through the item reference of its first component, with the runic
		// background and shine in place of the plain background.
		ItemRef itemRef = iitemRef.IsRunic() ? iitemRef.GetRunicRef().components[0].itemRef : iitemRef.GetItemRef();
		UnityUtils.SetVisible(runicShine, iitemRef.IsRunic());
		UnityUtils.SetVisible(background.gameObject, iitemRef.IsRunic() == false);
		UnityUtils.SetVisible(runicBackground.gameObject, iitemRef.IsRunic());

		string textureName = App.uiTexturesPath + "Items/" + itemRef.texture;
		Texture2D texture = AssetBundlesUtils.CheckLoadAndInstantiateTexture(textureName);
		if (texture == null)
		{
			return;
		}
		image.SetTexture(texture);
		image.SetUVs(new Rect(0.0f, 0.0f, 1.0f, 1.0f));

		ItemProperties props = new ItemProperties(itemRef);

		captionText = props.GetFullItemNameLocalized(false);

		SetRarity((int)itemRef.rarity);
	}

	public void SetCurrency(PlayerData.Currency currency)
	{
		// Hides the runic visuals but leaves the plain background's visibility as an earlier call
		// set it.
		UnityUtils.SetVisible(runicShine, false);
		UnityUtils.SetVisible(runicBackground.gameObject, false);

		BaseCurrencyRef currencyRef = Reference.Find<BaseCurrencyRef>(currency.refId);

		string textureName = App.uiTexturesPath + "Currency/" + currencyRef.texture;
		Texture2D texture = AssetBundlesUtils.CheckLoadAndInstantiateTexture(textureName);
		if (texture == null)
		{
			return;
		}
		image.SetTexture(texture);
		image.SetUVs(new Rect(0.0f, 0.0f, 1.0f, 1.0f));

		string locale = Zenmetor.Localization.Strings.GetString("{0}: + {1}");
		captionText = string.Format(locale, currencyRef.name, currency.amount.ToString());

		SetRarity(currencyRef.GetRarityIdx());
	}

	public void SetMoney(bool hard, int quantity)
	{
		UnityUtils.SetVisible(runicShine, false);
		UnityUtils.SetVisible(runicBackground.gameObject, false);
		string texturename = string.Empty;
		string locale = string.Empty;

		// Gems use rarity index 2 for the tint and coins use index 0.
		if (hard)
		{
			locale = Zenmetor.Localization.Strings.GetString("IDS_LOOT_FLOATING_TEXT_GEMS_ANDROID");
			texturename = App.uiTexturesPath + "Currency/HC";
			SetRarity(2);
		}
		else
		{
			locale = Zenmetor.Localization.Strings.GetString("+ {0} coins");
			texturename = App.uiTexturesPath + "Currency/coins_icon";
			SetRarity(0);
		}

		Texture2D texture = AssetBundlesUtils.CheckLoadAndInstantiateTexture(texturename);
		if (texture == null)
		{
		    return;
		}

		image.SetTexture(texture);
		image.SetUVs(new Rect(0.0f, 0.0f, 1.0f, 1.0f));
		captionText = string.Format(locale, quantity.ToString());
	}

	private void SetRarity(int rarity)
	{
		// Magenta is used while App is not initialized; otherwise the shop config supplies the
		// colour by rarity index, and both backgrounds get it.
		Color color = Color.magenta;
		if (App.IsInitialized())
		{
			color = App.Conf().shopConfig.rarityItemsColours[rarity];
		}

		background.Color = color;
		runicBackground.Color = color;
	}
}
