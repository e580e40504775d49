/// <summary>
/// An owned item a hero can wear: a plain Item or a RunicItem.
/// </summary>
public interface IEquippable
{
	string refId { get; set; }
	string ownerId { get; set; }
	ItemSlot slot { get; set; }
	bool isNew { get; set; }

	ItemRef GetItemRef();
	ItemTypeRef GetItemTypeRef();
	ActorItemEffectProfile GetItemEffect(CoreContext core);
	void GetMainProperty(out ActorProperty mainProperty, out float mainPropertyValue, CoreContext core);
	float GetMaxMainProperty(CoreContext core);
	IEquippable Equip(string ownerId, ItemSlot slot);
	IEquippable UnEquip();
}
