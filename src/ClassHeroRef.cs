using System.Collections.Generic;
using System.Linq;

using UnityEngine;

/// <summary>
/// A hero class: its abilities, portrait, store ribbon and the inventory slots its screen shows.
/// </summary>
public class ClassHeroRef : ClassRef
{
	public enum Sex
	{
		male,
		female,
	}

	public Sex sex;
	public string texturePortrait;
	public string ribbonText;
	/// <summary>
	/// Ribbon colour as four space separated floats: r g b a.
	/// </summary>
	public string ribbonColour;

	private List<AbilityHeroRef> _abilitiesRef;
	/// <summary>
	/// Active abilities by their slot, 1 to 3; filled by the core context.
	/// </summary>
	public AbilityHeroRef[] cachedAbilities = new AbilityHeroRef[4];

	public ClassHeroRef(string id) : base(id)
	{
	}

	/// <summary>
	/// Abilities whose owner is this class. Gathered on first use, so AbilityHeroRef records can
	/// read it while the reference is being built, whatever the row order.
	/// </summary>
	public List<AbilityHeroRef> abilitiesRef
	{
		get
		{
			if (_abilitiesRef == null)
			{
				_abilitiesRef = (from a in Reference.GetList<AbilityHeroRef>()
				where a.ownerId == id
				select a).ToList<AbilityHeroRef>();
			}
			return _abilitiesRef;
		}
	}

	public Color colourRibbon
	{
		get
		{
			var v = Reference.ParseFloatValues(ribbonColour, 4);
			return new Color(v[0], v[1], v[2], v[3]);
		}
	}

	public Dictionary<ItemSlotGUI, ItemSlot> guiSlotToSlotMap
	{
		get { throw new System.NotImplementedException(); }
	}

	public Dictionary<ItemSlotGUI, ItemCategory> guiSlotToCategoryMap
	{
		get { throw new System.NotImplementedException(); }
	}

	public Dictionary<ItemSlotGUI, List<ItemSlotGUI>> guiSlotsHighlighting
	{
		get { throw new System.NotImplementedException(); }
	}

	public List<ItemSlotGUI> hidedGuiSlotsList
	{
		get { throw new System.NotImplementedException(); }
	}
}
