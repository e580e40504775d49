/*
 * Shows the selected item in a preview panel and turns its buttons into upgrade, fuse or unequip
 * events carrying that item. Assigning currentItem chooses a layout. Null items and items not
 * owned get the no-item label. Owned items get an ItemView with the upgrade button, and owned
 * runic items get a RunicItemView with the fuse button. SwitchItemType destroys the current view
 * and instantiates the other prefab under itemViewOffset, so one view exists at a time. Awake
 * creates the ItemView before the first assignment. The created button, upgradeButton and
 * fuseButton all go to one handler, which picks the event by the current item type.
 */
using UnityEngine;
public class SelectedItemPreview : MonoBehaviour
{
	public event System.Action<MetaItem> upgradeButtonTapped;
	public event System.Action<MetaItem> unequipButtonTapped;
	public event System.Action<MetaItem> fuseButtonTapped;
	
	private ItemView _itemView;
	private RunicItemView _runicItemView;
	/// <summary>
	/// Defaults to CASUAL (value 0), which matches the ItemView created in Awake, so the first
	/// owned item causes no switch.
	/// </summary>
	private ItemType _currentItemType;
	
	public Transform itemViewOffset;
	public SpriteText itemNameText;
	public ItemDescriptionLabel itemDescriptionLabel;
	public GameObject buttonsPlate;
	public GameObject previewElements;
	
	public GameObject noItemLabel;
	public Transform buttonPlaceholder;
	
	public UIAnimationCurves shiner;
	public ButtonProcessor upgradeButton;
	public ButtonProcessor fuseButton;
	public ButtonProcessor unequipButton;
	private CustomButton button;

	private enum ItemType : int {CASUAL, RUNIC};

	private void SwitchItemType(ItemType type)
	{
		// An unchanged type keeps the existing view instead of loading the prefab again.
		if (type != _currentItemType)
		{
			_currentItemType = type;
			
			switch (type) 
			{
			case ItemType.CASUAL:
				// This branch runs only when the type was RUNIC, and setting RUNIC always creates
				// _runicItemView, so the view exists to destroy.
				Destroy(_runicItemView.gameObject);
				_itemView = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "ItemView").GetComponent(typeof(ItemView)) as ItemView;
				_itemView.transform.parent = itemViewOffset;
				// The view sits at z -3 relative to itemViewOffset, the same offset Awake uses.
				_itemView.transform.localPosition = new Vector3(0, 0, -3);
				_itemView.ResetItem();
				break;
				
			case ItemType.RUNIC:
				Destroy(_itemView.gameObject);
				_runicItemView = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "RunicItemView").GetComponent(typeof(RunicItemView)) as RunicItemView;
				_runicItemView.transform.parent = itemViewOffset;
				_runicItemView.transform.localPosition = new Vector3(0, 0, -3);
				_runicItemView.selected = false;
				break;
			}
		}
	}

	private MetaItem _currentItem;
	public MetaItem currentItem
	{
		get { return _currentItem; }
		set 
		{
			_currentItem = value;
			
			//no item
            if (value == null)
            {
				UnityUtils.SetVisible(previewElements.gameObject, false);
				UnityUtils.SetVisible(noItemLabel.gameObject, true);
			}
			//casual item
			else if (value.state.Has(MetaItem.State.OWNED)) 
            {
				// The OWNED check comes before the runic check, so an item carrying both flags is
				// shown as a casual item.
				SwitchItemType(ItemType.CASUAL);
				// The created button's label follows the layout: Upgrade here, Fuse in the runic
				// branch.
				button.SetText(Zenmetor.Localization.Strings.GetString("Upgrade"));
				UnityUtils.SetVisible(previewElements.gameObject, true);
				UnityUtils.SetVisible(noItemLabel.gameObject, false);
				
				_itemView.SetItem(value.item);
				
				itemNameText.Text = value.itemProperties.GetFullItemNameLocalized(false);
				itemDescriptionLabel.SetItem(value.itemProperties);
				
				UnityUtils.SetVisible(upgradeButton.gameObject, true);
				UnityUtils.SetVisible(fuseButton.gameObject, false);
			}
			//runic
			else if (value.state.Has(MetaItem.State.RUNIC) && value.runicItem.state.Has(MetaRunicItem.State.OWNED))
            {
				// A runic item is shown only when its runicItem is owned as well; otherwise it
				// falls through to the no-item branch.
				SwitchItemType(ItemType.RUNIC);
				button.SetText(Zenmetor.Localization.Strings.GetString("Fuse"));
				UnityUtils.SetVisible(previewElements.gameObject, true);
				UnityUtils.SetVisible(noItemLabel.gameObject, false);
				
				_runicItemView.SetItem(value.runicItem);
				_runicItemView.selected = false;
				
				itemNameText.Text = value.runicItem.itemProperties.GetFullItemNameLocalized(false);
				itemDescriptionLabel.SetItem(value.runicItem.itemProperties);
				
				UnityUtils.SetVisible(upgradeButton.gameObject, false);
				UnityUtils.SetVisible(fuseButton.gameObject, true);
			}
			//no item
			else
			{
				// Like null, but _currentItem still holds the value, so a later tap still passes
				// this item to the events.
				UnityUtils.SetVisible(previewElements.gameObject, false);
				UnityUtils.SetVisible(noItemLabel.gameObject, true);
			}
		}
	}
	
	void Awake()
	{
		_itemView = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "ItemView").GetComponent(typeof(ItemView)) as ItemView;
		_itemView.transform.parent = itemViewOffset;
		_itemView.transform.localPosition = new Vector3(0, 0, -3);
		// Starts in the no-item state. This runs before button is created, which is fine because
		// the null branch never uses button.
		currentItem = null;
		
		button = CustomButton.CreateButton(CustomButton.Size.small, CustomButton.Colour.GREEN, Zenmetor.Localization.Strings.GetString("Upgrade"), "bottom", true);
		button.transform.parent = buttonPlaceholder;
		button.transform.localPosition = Vector3.zero;
		// All three buttons share Handle_ButtonTaped; only the unequip button has its own handler.
		button.OnButtonPressed += Handle_ButtonTaped;
		upgradeButton.OnButtonPressed += Handle_ButtonTaped;
		fuseButton.OnButtonPressed += Handle_ButtonTaped;
		unequipButton.OnButtonPressed += Handle_UnequipButtonTaped;
	}
	
	void Start()
	{
		shiner.CollectElements();
		shiner.Play();
	}
	
	void OnDestroy()
    {
		// Removes each handler added in Awake and clears the public events, so this component no
		// longer references its subscribers.
		button.OnButtonPressed -= Handle_ButtonTaped;
		upgradeButton.OnButtonPressed -= Handle_ButtonTaped;
		fuseButton.OnButtonPressed -= Handle_ButtonTaped;
		unequipButton.OnButtonPressed -= Handle_UnequipButtonTaped;
		upgradeButtonTapped = null;
		unequipButtonTapped = null;
		fuseButtonTapped = null;
		_currentItem = null;
		
		Destroy(_itemView);
		_itemView = null;
	}
	
	private void Handle_UnequipButtonTaped()
    {
        LangUtils.InvokeEvent(unequipButtonTapped, currentItem);
	}
	
	private void Handle_ButtonTaped()
    {
		// Casual raises upgradeButtonTapped and runic raises fuseButtonTapped. Both pass
		// currentItem as it was last assigned.
		if (_currentItemType == ItemType.CASUAL)
        {
            LangUtils.InvokeEvent(upgradeButtonTapped, currentItem);
        }
		else if (_currentItemType == ItemType.RUNIC)
        {
            LangUtils.InvokeEvent(fuseButtonTapped, currentItem);
		}
	}
}
