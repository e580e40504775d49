using System;
using System.Xml.Serialization;

/// <summary>
/// A loot dropped in a dungeon: soft or hard money with an amount, an item or a currency. Loot
/// that can be lost counts only once it is picked up.
/// </summary>
public class DungeonLoot : Entity
{
    public enum LootType
    {
        SOFT,
        HARD,
        ITEM,
        EPIC_ITEM,
        CURRENCY
    }

    /// <summary>
    /// An item of the loot; a postponed one is kept for a later event battle instead of given now.
    /// </summary>
    public class IItem
    {
        public IItemRef iitemRef;
        public bool postponed;

        public IItem(IItemRef iitemRef, bool postponed)
        {
            this.iitemRef = iitemRef;
            this.postponed = postponed;
        }

        public IItem(string id, bool postponed) : this(Reference.GetIItemRef(id), postponed)
        {
        }
    }

    /// <summary>
    /// An amount of a currency of the loot; postponed as for IItem.
    /// </summary>
    public class Currency
    {
        public PlayerData.Currency currency;
        public bool postponed;

        public Currency(PlayerData.Currency currency, bool postponed)
        {
            this.currency = currency;
            this.postponed = postponed;
        }

        public Currency(string refId, int amount, bool postponed)
        {
            currency = new PlayerData.Currency();
            currency.refId = refId;
            currency.amount = amount;
            this.postponed = postponed;
        }
    }

    public LootType type;
    public int amount;
    public bool canBeLost;
    public IItem iitem;
    public Currency currency;

    [XmlIgnore]
    public SimpleBlinker blinker;
}
