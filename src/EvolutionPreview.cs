/*
 * Shows one of three panels for a runic item's evolution state. The panels are: maximum rarity
 * reached; ready to evolve, with the evolution cost and a preview; or not yet available, with the
 * current item, a next-rarity preview and a hint to upgrade. Awake instantiates the item views
 * into their placeholders and hooks the evolve button, so it must run before SetItem. Pressing
 * evolve raises OnEvolvePressed with the item last passed to SetItem.
 */
using System;

using Zenmetor.Localization;
using UnityEngine;

using Object = UnityEngine.Object;

public class EvolutionPreview : MonoBehaviour
{
	public event Action<MetaRunicItem> OnEvolvePressed;
	
	public GameObject unavailablePart;
	public Transform prevItemPlaceholder;
	public Transform nextItemPlaceholder;
	public SpriteText notAvailableLabel;
	private RunicItemView _prevItemView;
	private RunicItemView _nextItemView;
	
	public GameObject availablePart;
	public ButtonProcessor evolveButton;
	public Transform evolveCurrencyPlaceholder;
	public Transform itemViewPlaceholder;
	private MetaRunicItem _item;
	private ReferenceView _evolveCurrencyView;
	private RunicItemView _itemView;
	
	public GameObject maximumPart;
	public Transform maxItemPlaceholder;
	private RunicItemView _maxItemView;

	/// <summary>
	/// Applied in Awake only to the previous and next placeholders, not to the maximum or ready
	/// views.
	/// </summary>
	public float itemsViewsScale = 0.8f;
	/// <summary>
	/// Static, so one value is shared by every instance and must be set before Awake to take
	/// effect.
	/// </summary>
	public static float evolveCurrencyScale = 0.7f; 
	
	public void Awake()
	{
		_prevItemView = AssetBundlesUtils.LoadAndInstantiateUIPrefab<RunicItemView>(prevItemPlaceholder);
		_nextItemView = AssetBundlesUtils.LoadAndInstantiateUIPrefab<RunicItemView>(nextItemPlaceholder);
		_maxItemView = AssetBundlesUtils.LoadAndInstantiateUIPrefab<RunicItemView>(maxItemPlaceholder);
		
		prevItemPlaceholder.localScale = new Vector3(itemsViewsScale, itemsViewsScale, 1);
		nextItemPlaceholder.localScale = new Vector3(itemsViewsScale, itemsViewsScale, 1);
		
		_evolveCurrencyView = ReferenceView.Create(evolveCurrencyPlaceholder);
		evolveCurrencyPlaceholder.localScale = new Vector3(evolveCurrencyScale, evolveCurrencyScale, 1);
		_itemView = AssetBundlesUtils.LoadAndInstantiateUIPrefab<RunicItemView>(itemViewPlaceholder);
		evolveButton.OnButtonPressed += Handle_EvolvePressed;
	}
	
	public void SetItem(MetaRunicItem runicMeta, CoreContext coreContext)
	{
		_item = runicMeta;
		
		// All three parts are hidden first, so only the branch taken below shows its part.
		UnityUtils.SetVisible(unavailablePart, false);
		UnityUtils.SetVisible(availablePart, false);
		UnityUtils.SetVisible(maximumPart, false);
		
		var cache = Reference.cache;
		
		// Rarity is compared with the last index of rarityRefs: with five rarity entries, rarity 4
		// or higher counts as maximum.
		if ((int) runicMeta.item.rarity >= cache.rarityRefs.Count-1)
		{
			UnityUtils.SetVisible(maximumPart, true);
			_maxItemView.SetItem(runicMeta);			
		}
		else if (runicMeta.item.ReadyToEvolve())
		{
			UnityUtils.SetVisible(availablePart, true);

			// The upgrade result is computed on a new RunicItem built from the item, with zero
			// extra xp, only to read the evolution cost.
			var fakeRunic = new RunicItem(runicMeta.item);
			var upgradeResult = fakeRunic.GetUpgradeResult(coreContext, 0);
			
			_evolveCurrencyView.SetReference(Reference.Get<CurrencyRef>("currency_evolution"), upgradeResult.costEvolutionCurrencies);
			var currencyAvail = coreContext.player.GetCurrency("currency_evolution");
			var currencyCost = upgradeResult.costEvolutionCurrencies;
			// Shows available against required, such as "3/5"; the shadow text is copied from it
			// so both layers match.
			_evolveCurrencyView.counterText.Text = string.Format("{0}/{1}", currencyAvail, currencyCost);
			_evolveCurrencyView.counterTextShadow.Text = _evolveCurrencyView.counterText.Text;
			
			
			// The ready view shows a meta item built from that separate RunicItem, not runicMeta
			// itself.
			var fakeMeta = new MetaRunicItem(new MetaRunicItem.Profile{runicItem = fakeRunic, runicItemRef = fakeRunic.GetReference()}, coreContext);
			
			_itemView.SetItem(fakeMeta);
		}
		else
		{
			UnityUtils.SetVisible(unavailablePart, true);
			
			_prevItemView.SetItem(runicMeta);
			
			if ((int) runicMeta.item.rarity >= cache.rarityRefs.Count - 1)
			{
				notAvailableLabel.Text = Strings.GetStringFormat("RGBA(0,1,0,1)UPGRADE[#] item to level RGBA(0,1,0,1){0}[#].", runicMeta.item.GetUpgradeForEvolution());
				UnityUtils.SetVisible(_nextItemView.gameObject, false);
			}	
			else
			{
				// The next-rarity preview raises rarity by one and resets upgrade to 0 on a
				// separate RunicItem.
				var nextLvlRunic = new RunicItem(runicMeta.item);
				nextLvlRunic.rarity = (int)nextLvlRunic.rarity+1;
				nextLvlRunic.upgrade = 0;
				
				var nextLvlMeta = new MetaRunicItem(new MetaRunicItem.Profile{runicItem = nextLvlRunic, runicItemRef = nextLvlRunic.GetReference()}, coreContext);
				_nextItemView.SetItem(nextLvlMeta);
				notAvailableLabel.Text = Strings.GetStringFormat("RGBA(0,1,0,1)UPGRADE[#] item to level RGBA(0,1,0,1){0}[#] and evolve it to the next rarity.", runicMeta.item.GetUpgradeForEvolution());
			}
			
			// Scaling runs after the label text is set, because the text differs between the two
			// branches.
			UnityUtils.Scale(notAvailableLabel);
		}
	}

	/// <summary>
	/// Forwards the stored _item, so the event carries whatever SetItem received last.
	/// </summary>
	private void Handle_EvolvePressed()
	{
		LangUtils.InvokeEvent(OnEvolvePressed, _item);
	}
}
