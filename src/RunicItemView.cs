/*
 * Shows one runic item: its icon, a background coloured by rarity, an upgrade level plate and a
 * tier animation. Icon textures are taken from Texture2DCache, and each new texture is fetched
 * only after the previous one is released, so the view holds one cached texture at a time.
 */
using UnityEngine;


public class RunicItemView : MonoBehaviour {
	public PackedSprite background;
	public SimpleSprite image;
	public GameObject currentLevelPlate;
	public SpriteText currentLevelLabel;
	public PackedSprite itemTierLabel;
	public GameObject selectionFrame;

	private string _currentItemTextureName = string.Empty;
	private bool _selected = true;
	private static Rect rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);

	/// <summary>
	/// The setter keeps the selection frame's visibility in step with the flag.
	/// </summary>
	public bool selected {
		get {
			return _selected;		
		}

		set {
			_selected = value;
			
			UnityUtils.SetVisible(selectionFrame, value);
		}
	}

	public void SetItem(MetaRunicItem runicItem) {
		string textureName = string.Empty;
		ItemRarity rarity = ItemRarity.RARITY_1;

		// Owned items read from the held item; unowned, non-empty ones fall back to the first
		// component of the reference. Empty slots show the "transparent" texture and the lowest
		// rarity.
		UnityUtils.SetVisible(currentLevelPlate, false);
		if (runicItem != null && runicItem.state.Has(MetaRunicItem.State.OWNED)) {
			textureName = "Items/" + runicItem.item.GetItemRef().texture; 
			rarity = runicItem.item.GetItemRef().rarity;

			UnityUtils.SetVisible(currentLevelPlate, runicItem.item.upgrade > 0); 
			currentLevelLabel.Text = runicItem.item.upgrade.ToString();
		} else if (runicItem != null && !runicItem.state.Has(MetaRunicItem.State.EMPTY)) {
			textureName = "Items/" + runicItem.reference.components[0].itemRef.texture; 
			rarity = runicItem.reference.components[0].itemRef.rarity;
		}				
		SetItemParameters(textureName, rarity, runicItem.coreContext.app.uiCtx.itemUnlockedLevel);
	}

	private void SetItemParameters(string textureName, ItemRarity rarity, int tier) {
		// After the first call the stored name is never empty, because "transparent" is stored
		// too. From then on each call releases one texture and acquires one.
		if (_currentItemTextureName != string.Empty) {
			Texture2DCache.ReleaseTexture(_currentItemTextureName);
		}

		string itemTexture = "transparent";
		if (textureName != string.Empty) {
			itemTexture = textureName;
		}
		_currentItemTextureName = itemTexture;
		if (App.IsInitialized()) {
			// The rarity value is used directly as an index into the colour array. Magenta shows
			// when the app is not initialized.
			background.Color = App.Conf().shopConfig.rarityItemsColours[(int)rarity];
		} else {
			background.Color = Color.magenta;
		}
		image.SetTexture(Texture2DCache.GetTexture(itemTexture));
		// Resets the UVs to the whole texture, from 0 to 1 on both axes.
		image.SetUVs(rect);
		itemTierLabel.PlayAnim(tier);
	}
}
