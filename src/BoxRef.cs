using System.Collections.Generic;
using System.Linq;

using Zenmetor.Localization;

/// <summary>
/// A mystery box. Its rewards are the RewardRef records naming it in boxId: those with a tryNumber
/// are fixed bonuses of that opening, the others are drawn by weight.
/// </summary>
public class BoxRef : ReferenceItem
{
	public string nameId;
	public string type;
	public int level;
	/// <summary>
	/// Hero classes the box is offered to.
	/// </summary>
	public List<string> classes;

	public List<RewardRef> randomRewards;
	public Dictionary<int, RewardRef> tryRewards;
	public float sumWeight;
	public float specialSumWeight;

	public BoxRef(string id) : base(id)
	{
	}

	public string name
	{
		get { return Strings.GetString(nameId); }
		private set {}
	}

	/// <summary>
	/// Needs the RewardRef records loaded.
	/// </summary>
	public override void OnDeserialized()
	{
		base.OnDeserialized();
		var rewards = (from r in Reference.GetList<RewardRef>()
		where r.boxId == id
		select r).ToList<RewardRef>();
		randomRewards = rewards.FindAll(r => r.tryNumber <= 0);
		tryRewards = new Dictionary<int, RewardRef>();
		rewards.FindAll(r => r.tryNumber > 0).ForEach(r => tryRewards[r.tryNumber] = r);
		sumWeight = randomRewards.Sum(r => r.probability);
		specialSumWeight = randomRewards.Sum(r => r.specialProbability);
	}

	/// <summary>
	/// Type of the boxes the store lists; boxes of other types come only as rewards.
	/// </summary>
	public const string STORE_TYPE = "store";

	public static bool IsStoreBoxType(string type)
	{
		return type == STORE_TYPE;
	}

	/// <summary>
	/// The store's box offer with the player's box of that reference, created (and the core save
	/// flagged) when the player has none yet. Null when the store doesn't sell the box.
	/// </summary>
	public static MetaBox CombineMetaBox(string boxRefID, App app)
	{
		ShopConfigGroup group = app.uiCtx.shopConfig.groups[(int)ShopGroup.BOXES];
		foreach (var item in group.itemRefs)
		{
			BoxShopItem boxShopItem = item.item as BoxShopItem;
			if (boxShopItem.id == boxRefID)
			{
				BoxRef boxRef = Reference.Find<BoxRef>(boxShopItem.id);
				Box box = null;
				foreach (Box existedBox in app.coreCtx.boxes)
				{
					if (existedBox.GetReference() == boxRef)
					{
						box = existedBox;
						break;
					}
				}
				if (box == null)
				{
					box = new Box(boxRef);
					app.coreCtx.entities.Add(box);
					app.saveFlags.Set(SaveManager.SaveType.Core);
				}
				return new MetaBox(new MetaBox.Profile()
				{
					boxRef = boxRef,
					box = box,
					boxShopItem = boxShopItem
				});
			}
		}
		return null;
	}
}
