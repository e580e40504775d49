using System;
using System.Xml.Serialization;

/// <summary>
/// Base of the store's items. A store override copies its own values into the matching item
/// (Override), which keeps the previous ones to show the sale.
/// </summary>
[XmlInclude(typeof(ConfigShopItem))]
[XmlInclude(typeof(ItemShopItem))]
[XmlInclude(typeof(RunicItemShopItem))]
[XmlInclude(typeof(HeroShopItem))]
[XmlInclude(typeof(HeroPackShopItem))]
[XmlInclude(typeof(ReagentShopItem))]
[XmlInclude(typeof(BoxShopItem))]
[XmlInclude(typeof(CurrencyShopItem))]
[XmlInclude(typeof(IAPRewardShopItem))]
public abstract class ShopConfigItem
{
	/// <summary>
	/// Id of the thing sold (an item, box, hero pack or currency reference id).
	/// </summary>
	[XmlAttribute("id")]
	public string id;

	/// <summary>
	/// Whether the item is on sale; null when no override said so.
	/// </summary>
	[XmlIgnore]
	public bool? defaultIsOnSale;

	/// <summary>
	/// When the store override that changed this item ends (trusted time); MinValue when no
	/// override changed it.
	/// </summary>
	[XmlIgnore]
	public DateTime overrideEndTime = DateTime.MinValue;

	/// <summary>
	/// Time left until the store override that changed this item ends; zero when none did or it
	/// has ended.
	/// </summary>
	public TimeSpan overrideTimeLeft
	{
		get
		{
			if (overrideEndTime == DateTime.MinValue)
				return TimeSpan.Zero;
			TimeSpan timeLeft = overrideEndTime - App.GetTrustedCurrentTime();
			return timeLeft > TimeSpan.Zero ? timeLeft : TimeSpan.Zero;
		}
	}

	/// <summary>
	/// Copies this item's values into dest.
	/// </summary>
	public virtual void Override(ShopConfigItem dest)
	{
		dest.id = id;
		dest.defaultIsOnSale = defaultIsOnSale;
		dest.overrideEndTime = overrideEndTime;
	}

	public abstract ShopConfigItem Clone();

	/// <summary>
	/// Gives the bought item to the player.
	/// </summary>
	public virtual void Deliver()
	{
		throw new NotImplementedException();
	}
}
