/*
 * Defines a runic item as a set of component states. After deserialization it gathers every
 * RunicStatesRef whose runicItemId matches this id, resolves each component's ItemRef, takes the
 * item type from the first one found, and sorts the components by rarity.
 */
using System.Collections.Generic;
using System.Linq;
public class RunicRef : ReferenceItem, IItemRef
{
	public List<RunicStatesRef> components;
	public ItemTypeRef typeRef;
	public RunicRef(string id) : base(id)
	{
	}
	public string GetId()
	{
		return this.id;
	}
	public bool IsRunic()
	{
		return true;
	}
	public ItemRef GetItemRef()
	{
		// The component with the lowest rarity after sorting; this needs at least one component.
		return this.components[0].itemRef;
	}
	public RunicRef GetRunicRef()
	{
		return this;
	}
	public override void OnDeserialized()
	{
		base.OnDeserialized();
		this.components = (from r in Reference.GetList<RunicStatesRef>()
		where r.runicItemId == this.id
		select r).ToList<RunicStatesRef>();
		this.components.ForEach(delegate(RunicStatesRef c)
		{
			c.itemRef = Reference.Get<ItemRef>(c.itemId);
			if (this.typeRef == null)
			{
				this.typeRef = c.itemRef.typeRef;
				return;
			}
		});
		// LINQ OrderBy is stable, so components of equal rarity keep the order in which they were
		// looked up.
		this.components = (from c in this.components
		orderby c.itemRef.rarity
		select c).ToList<RunicStatesRef>();
	}
}
