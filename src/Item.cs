/*
 * Represents an owned item: its reference id, owner, equipment slot and an encrypted upgrade
 * count, plus cached stats derived from reference data. The effect profile and main property are
 * computed on first request from the reference and upgrade count, and Upgrade raises the count and
 * recomputes both. CanUpgrade checks the currency cost for the item's rarity at the next upgrade
 * step against the player's balances. Equipping and unequipping go through ItemStateCalculator,
 * and Configure restores the ids and slot from a saved Configuration.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Zenmetor.RuntimeDataProtection;
using UnityEngine;

public class Item : Entity, IEquippable
{
	[Serializable]
	[XmlType("Item.Configuration")]
	public new class Configuration : EntityConfiguration
	{
		public string refId;
		public string ownerId;
		public ItemSlot slot;
	}

	public Encrypted<int> upgrade			= 0;

	private bool _inFuse;

	public Item()
	{
	}

	/// <summary>
	/// Also copies the cached effect profile and main property, so the copy does not recompute
	/// them; _inFuse, isNew and the cached reference keep their defaults.
	/// </summary>
	public Item(Item other)
	{
		id = other.id;

		refId             = other.refId;
		slot              = other.slot;
		ownerId           = other.ownerId;
		upgrade           = other.upgrade;
		_effectProfile    = other._effectProfile;
		_mainProperty     = other._mainProperty;
		_mainPropertyValue = other._mainPropertyValue;
	}

	private string _refId = string.Empty;
	public string refId
	{
		get { return _refId; }
		set { _refId = value; }
	}

	private string _ownerId = string.Empty;
	public string ownerId
	{
		get { return _ownerId; }
		set { _ownerId = value; }
	}

	public bool isNew
	{
		get; set;
	}

	public bool IsInFuse()
	{
		return _inFuse;
	}

	public void SetInFuse(bool inFuse)
	{
		_inFuse = inFuse;
	}

	private ItemSlot _slot = ItemSlot.INVENTORY;
	public ItemSlot slot
	{
		get { return _slot; }
		set
		{
			// StateChanged is raised only when the slot actually changes.
			ItemSlot prev = _slot;
			_slot = value;
			if ( prev != _slot )
			{
				StateChanged();
			}
		}
	}

	private ItemRef _reference;
	private bool _referenceValid = true;

	public ItemRef GetReference()
	{
		return Reference.GetReferenceById<ItemRef>(refId, ref _reference, ref _referenceValid);
	}

	public ItemRef GetItemRef()
	{
		return GetReference();
	}

	public ItemTypeRef GetItemTypeRef()
	{
		return GetReference().typeRef;
	}

	private ActorItemEffectProfile _effectProfile = null;

	public ActorItemEffectProfile GetItemEffect(CoreContext core)
	{
		// Built on the first request and reused afterwards; the core argument is not used here.
		if (_effectProfile == null)
			UpdateItemEffect();

		return _effectProfile;
	}

	private void UpdateItemEffect()
	{
		_effectProfile = GetUpgradedItemEffectProfile(this);
	}

	/// <summary>
	/// NaN marks the main property as not yet computed, and GetMainProperty fills it on first use.
	/// </summary>
	float _mainPropertyValue = float.NaN;
	ActorProperty _mainProperty = ActorProperty.UNDEFINED;

	public void GetMainProperty(out ActorProperty mainProperty, out float mainPropertyValue, CoreContext core)
	{
		if (float.IsNaN(_mainPropertyValue))
		{
			UpdateMainProperty(core);
		}

		mainProperty = _mainProperty;
		mainPropertyValue = _mainPropertyValue;
	}

	private void UpdateMainProperty(CoreContext core)
	{
		ActorConfCalculator.GetUpgradedMainPropertyValue(this, out _mainProperty, out _mainPropertyValue, core);
	}

	public float GetMaxMainProperty(CoreContext core)
	{
		return GetReference().maxMainProperty;
	}

	public void Upgrade( CoreContext core )
	{
		// The count is raised first so both recomputations use the new upgrade level.
		upgrade = upgrade + 1;
		UpdateItemEffect();
		UpdateMainProperty(core);
	}

	/// <summary>
	/// Reads only the cached _mainProperty, so it returns false until GetMainProperty or Upgrade
	/// has filled the cache, and also when the computed property is UNDEFINED.
	/// </summary>
	public bool isUpgradable()
	{
		return _mainProperty != ActorProperty.UNDEFINED;
	}

	private static ActorItemEffectProfile GetUpgradedItemEffectProfile(Item item)
	{
		return ItemStateCalculator.GetUpgradedItemEffectProfile(item.GetReference(), item.upgrade);
	}

	public bool CanUpgrade( CoreContext core )
	{
		if ( !isUpgradable() )
			return false;

		// upgrade is used as an index into upgradeRefs; with 5 entries, counts 0 to 4 can go on
		// and 5 means fully upgraded.
		if ( upgrade >= Reference.cache.upgradeRefs.Count )
			return false;

		var upgradeRef = Reference.cache.upgradeRefs[upgrade];
		var rarityIndex = (int)GetReference().rarity;
		// Costs are indexed by the rarity's integer value; every listed currency must be held in
		// at least the required amount, and the first shortfall returns false.
		foreach ( var c in upgradeRef.currencies[rarityIndex] )
		{
			var currencyRef = Reference.Find<CurrencyRef>(c.refId);
			ReagentShopItem foundReagentItem = null;
			ShopConfigGroup reagentGroup = core.app.uiCtx.shopConfig.groups[ShopConfig.REAGENT_INDEX];
			foreach ( var r in reagentGroup.itemRefs )
			{
				var reagentItem = r.item as ReagentShopItem;
				if ( reagentItem.id == currencyRef.id )
				{
					foundReagentItem = reagentItem;
					break;
				}
			}
			int ownedAmount = core.player.GetCurrency(currencyRef.id);
			int requiredAmount = c.amount;
			if ( ownedAmount < requiredAmount )
				return false;
		}

		return true;
	}

	public string GetEZColorCode(App app)
	{
		return ItemStateCalculator.GetEZColorCode(app, GetReference().rarity);
	}

	public List<ClassHeroRef> GetAllApplyableHeroesRefs()
	{
		return ItemStateCalculator.GetAllApplyableHeroesRefs(GetReference().typeRef);
	}

	public IEquippable Equip(string ownerId, ItemSlot slot)
	{
		return ItemStateCalculator.Equip(this, ownerId, slot);
	}

	public IEquippable UnEquip()
	{
		return ItemStateCalculator.UnEquip(this);
	}

	public Configuration GetCfg()
	{
		return cfg as Configuration;
	}

	public override void Configure(EntityConfiguration cfg)
	{
		// slot is assigned through the property, so restoring a slot other than INVENTORY raises
		// StateChanged.
		base.Configure(cfg);
		var cf = GetCfg();
		refId = cf.refId;
		ownerId = cf.ownerId;
		slot = cf.slot;
	}
}
