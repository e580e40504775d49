/*
 * Shows one item as a tappable tile and relays a press on its button as OnItemPressed, passing
 * this view. SetContent sets the background colour from the rarity, the item texture and the tier
 * label, and stores the item so GetItemRef can return it. The selected property shows or hides the
 * frame.
 */
using UnityEngine;
 
public class SelectableItemView : MonoBehaviour
{
    public event System.Action<SelectableItemView> OnItemPressed;
 
    public ButtonProcessor button;
	public GameObject frame;
	
	public SimpleSprite itemSprite;
	public PackedSprite backgroundSprite;
	public PackedSprite itemTierLabel;
	
	private ItemRef _currentItemRef;
	private bool _selected = true;
 
	void Awake()
	{
		button.OnButtonPressed += Handle_ButtonPressed;
	}
	
	private void Handle_ButtonPressed() 
	{
		LangUtils.InvokeEvent(OnItemPressed, this);
	}
	
    public bool selected
    {
        get { return _selected; }
        set 
		{ 
			UnityUtils.SetVisible(frame, value); 
			_selected = value;
		}
    }
 	
	public ItemRef GetItemRef() 
	{
		return _currentItemRef;
	} 
	
	public void SetContent(ItemRef itemRef) 
	{
		// The texture name is looked up under the Items/ folder, so a texture t loads Items/t. The
		// item's level is used as the tier label's animation index.
		SetItem(itemRef.rarity, "Items/" + itemRef.texture, itemRef.level);
		_currentItemRef = itemRef;
	}
	
	private void SetItem(ItemRarity rarity, string texture, int tier)
	{
		// The rarity's enum value indexes the configured colour array, so that array's order must
		// follow ItemRarity.
		backgroundSprite.Color = App.Conf().shopConfig.rarityItemsColours[(int)rarity];
		itemSprite.SetTexture(Texture2DCache.GetTexture(texture));
		// UVs span the whole texture, from 0,0 to 1,1.
		itemSprite.SetUVs(new Rect(0f, 0f, 1f, 1f));
		itemTierLabel.PlayAnim(tier);
	}
}
