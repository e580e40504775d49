/*
 * Shows a runic item's view, name and a fuse description of its main property. Init must run
 * first: it stores the context and creates the item view under its placeholder. SetItem computes
 * an upgrade result with zero added xp and passes it to UpdateItemDescription, which can also be
 * called directly with another result. The description takes one of three forms: no comparison at
 * the maximum or when ready to evolve, current-plus-gain when an upgrade level would be gained,
 * otherwise current and maximum.
 */
using Zenmetor.Localization;
using UnityEngine;

using Object = UnityEngine.Object;

public class FuseItemPreview : MonoBehaviour
{
	public SpriteText nameText;
	public ItemDescriptionLabel description;
	public Transform itemViewPlaceholder;
	
	
	private RunicItemView _itemView;
	private CoreContext _coreContext;
	
	public void Init(CoreContext coreContext)
	{
		_coreContext = coreContext;
		
		var rv = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "RunicItemView");
		rv.transform.parent = itemViewPlaceholder;
		rv.transform.localPosition = Vector3.zero;
		_itemView = rv.GetComponent<RunicItemView>();
	}
	
	public void SetItem(MetaRunicItem metaRunic)
	{
		_itemView.SetItem(metaRunic);

		nameText.Text = metaRunic.itemProperties.GetFullItemNameLocalized(false);
		
		UnityUtils.Scale(nameText);
		
		// The upgrade result is computed on a new RunicItem built from the item, with zero extra
		// xp.
		var runicCopy = new RunicItem(metaRunic.item);

		
		var upgradeResult = runicCopy.GetUpgradeResult(_coreContext, 0);
		
		UpdateItemDescription(metaRunic, upgradeResult);
	}
	
	public void UpdateItemDescription(MetaRunicItem metaRunic, RunicItem.UpgradeResult upgradeResult)
	{
		string descriptionText = string.Empty;

		// Maximum reached and ready to evolve both use the MAX string with only the current value,
		// since no further upgrade gain is shown.
		if (metaRunic.maximumReached)
		{
			descriptionText = Strings.GetStringFormat
				(
				 "IDS_FUSE_ITEM_COMPARISION_MAX", 
				 ItemDescriptionLabel.GetPropertySymbol(metaRunic.itemProperties.mainProperty),				 
				 metaRunic.itemProperties.mainPropertyValue				 
				);
			
				descriptionText += "\n" + ItemDescriptionLabel.EffectDescription(metaRunic.itemProperties, null, false, true);
		}
		else if (metaRunic.item.ReadyToEvolve())
		{
			descriptionText = Strings.GetStringFormat
				(
					"IDS_FUSE_ITEM_COMPARISION_MAX", 
					ItemDescriptionLabel.GetPropertySymbol(metaRunic.itemProperties.mainProperty), 				 
					metaRunic.itemProperties.mainPropertyValue
				);
			
			descriptionText += "\n" + ItemDescriptionLabel.EffectDescription(metaRunic.itemProperties, null, false, true);
		}
		else
		{
			// The result is applied to a new RunicItem, and fresh ItemProperties are built from it
			// to measure the gain.
			var upgradedRunic = new RunicItem(metaRunic.item);
			
			upgradedRunic.ApplyUpgradeResult(upgradeResult, _coreContext);
			var fakeItemProperties = new ItemProperties(upgradedRunic, _coreContext);

			// Gain of the main property. For example, current 40 and upgraded 46.5 give 6.5, shown
			// as 7 by CeilToInt below.
			var propertyDiff = fakeItemProperties.mainPropertyValue - metaRunic.itemProperties.mainPropertyValue;
			
			// The gain is shown only when the upgrade level actually rises; otherwise the text
			// gives the current value and the maximum.
			if ((int)upgradedRunic.upgrade > (int)metaRunic.item.upgrade)
			{
				descriptionText = Strings.GetStringFormat
					(
					 "IDS_FUSE_ITEM_COMPARISION", 
						ItemDescriptionLabel.GetPropertySymbol(metaRunic.itemProperties.mainProperty), 
						 metaRunic.itemProperties.mainPropertyValue, 
						 Mathf.CeilToInt(propertyDiff).ToString(), 
						 metaRunic.itemProperties.maxMainProperty
				 );
				
				descriptionText += "\n" + ItemDescriptionLabel.EffectDescription(metaRunic.itemProperties, fakeItemProperties, false, true);
			}
			else
			{
				descriptionText = Strings.GetStringFormat
					(
						"IDS_FUSE_ITEM_NO_COMPARISION", 
						ItemDescriptionLabel.GetPropertySymbol(metaRunic.itemProperties.mainProperty), 
						metaRunic.itemProperties.mainPropertyValue, 
						metaRunic.itemProperties.maxMainProperty
					);
				
				descriptionText += "\n" + ItemDescriptionLabel.EffectDescription(metaRunic.itemProperties, null, false, true);
			}
		}

		description.SetText(descriptionText);
	}
}
