using System;
using System.Collections.Generic;
using UnityEngine;

public static class ItemStateCalculator
{
    public static int MAX_ITEMREF_ID_LENGTH = 20;

    public static ActorItemEffectProfile GetUpgradedItemEffectProfile(ItemRef itemRef, int upgrade)
    {
        return GetUpgradedItemEffectProfile(itemRef, null, upgrade);
    }

    /// <summary>
    /// values is copied when given, so the caller's array is not shared. Without it, the ref's own
    /// values array is passed through uncopied.
    /// </summary>
    public static ActorItemEffectProfile GetUpgradedItemEffectProfile(ItemRef itemRef, float[] values, int upgrade)
    {
        ItemEffectRef itemEffectRef = null;
        bool itemEffectRefFound = false;
        float[] effectValues = null;
        if (values != null)
        {
            effectValues = new float[values.Length];
            Array.Copy(values, effectValues, values.Length);
        }

        if (0 < itemRef.effectId.Length)
        {
            itemEffectRef = ItemEffectRef.Find(itemRef.effectId, true);
            if (values == null)
            {
                effectValues = itemRef.values;
            }
            itemEffectRefFound = true;
        }
        return ActorConfCalculator.GetUpgradedItemEffectProfile(effectValues, itemEffectRef, upgrade, itemEffectRefFound);
    }

    public static IEnumerable<ItemSlot> AllHeroSlotsReportedToFlurry()
    {
        yield return ItemSlot.HEAD;
        yield return ItemSlot.MAIN_HAND;
        yield return ItemSlot.OFF_HAND;
        yield return ItemSlot.JEWEL_1;
        yield return ItemSlot.JEWEL_2;
        yield return ItemSlot.BODY;
        yield return ItemSlot.FEETS;
    }

    public static string GetEZColorCode(App app, ItemRarity rarity)
    {
        // Indexes colors by the rarity enum value, so rarityTextColors must have an entry for
        // every rarity.
        Color c = app.conf.shopConfig.rarityTextColors[(int)rarity];
        return string.Format(System.Globalization.CultureInfo.InvariantCulture, "RGBA({0},{1},{2},{3})", c.r, c.g, c.b, c.a);
    }

    public static List<ClassHeroRef> GetAllApplyableHeroesRefs(ItemTypeRef typeRef)
    {
        List<ClassHeroRef> applyableRefs = new List<ClassHeroRef>();

        var heroRefs = Reference.GetList<ClassHeroRef>();
        foreach (var heroRef in heroRefs)
        {
            if (typeRef.firstSlotUsers.Contains(heroRef) || typeRef.secondSlotUsers.Contains(heroRef))
            {
                applyableRefs.Add(heroRef);
            }
        }

        return applyableRefs;
    }

    public static IEquippable Equip(IEquippable equippable, string ownerId, ItemSlot slot)
    {
        equippable.ownerId = ownerId;
        equippable.slot = slot;
        return equippable;
    }

    public static IEquippable UnEquip(IEquippable equippable)
    {
        equippable.ownerId = string.Empty;
        equippable.slot = ItemSlot.INVENTORY;
        return equippable;
    }

    public static bool CanEquipItem(ItemRef itemRef, ClassHeroRef heroRef)
    {
        return CanEquipItem(itemRef.typeRef, heroRef);
    }

    public static bool CanEquipItem(IEquippable equippable, ClassHeroRef heroRef)
    {
        return CanEquipItem(equippable.GetItemTypeRef(), heroRef);
    }

    public static bool CanEquipItem(ItemTypeRef typeRef, ClassHeroRef heroRef)
    {
        return
            typeRef.firstSlotUsers.Contains(heroRef) ||
            typeRef.secondSlotUsers.Contains(heroRef);
    }

    public static ItemSlot WhereEquip(ItemTypeRef typeRef, ClassHeroRef heroRef, CoreContext ctx)
    {
        return WhereEquip(typeRef, ctx.EquipedItems(heroRef.id), heroRef, ctx);
    }

    /// <summary>
    /// Prefers the first slot. It goes to the second only when the first is occupied and the second
    /// is free and allowed. Otherwise it returns the occupied first slot, meaning a replacement.
    /// INVENTORY means the hero cannot use the item.
    /// </summary>
    public static ItemSlot WhereEquip(ItemTypeRef typeRef, Dictionary<ItemSlot, IEquippable> equipedItems, ClassHeroRef heroRef, CoreContext ctx)
    {
        if (typeRef.firstSlotUsers.Contains(heroRef) || typeRef.secondSlotUsers.Contains(heroRef))
        {
            if (typeRef.firstSlotUsers.Contains(heroRef))//first - is free?
            {
                if (equipedItems.ContainsKey(typeRef.firstSlot))//first is not free!
                {
                    if (typeRef.secondSlotUsers.Contains(heroRef) && !equipedItems.ContainsKey(typeRef.secondSlot))
                    {
                        return typeRef.secondSlot;
                    }
                    else
                    {
                        return typeRef.firstSlot;
                    }
                }
                else
                    return typeRef.firstSlot;
            }
            else
                return typeRef.secondSlot;
        }
        return ItemSlot.INVENTORY;
    }

    /// <summary>
    /// Equips only into the requested slot if the hero may use it, unequipping the current occupant
    /// first. Otherwise the item stays unequipped and INVENTORY is returned.
    /// </summary>
    public static ItemSlot EquipItem(IEquippable equippable, ItemSlot slot, ClassHeroRef heroRef, CoreContext ctx)
    {
        ItemTypeRef typeRef = equippable.GetItemTypeRef();
        var equippedItems = ctx.EquipedItems(heroRef.id);
        if (typeRef.firstSlot == slot &&
            typeRef.firstSlotUsers.Contains(heroRef))
        {
            if (equippedItems.ContainsKey(typeRef.firstSlot))
            {
                IEquippable oldEquippable = equippedItems[typeRef.firstSlot].UnEquip();

            }
            return equippable.Equip(heroRef.id, typeRef.firstSlot).slot;
        }
        else
            if (typeRef.secondSlot == slot &&
                typeRef.secondSlotUsers.Contains(heroRef))
            {
                if (equippedItems.ContainsKey(typeRef.secondSlot))
                {
                    IEquippable oldEquippable = equippedItems[typeRef.secondSlot].UnEquip();
                }
                return equippable.Equip(heroRef.id, typeRef.secondSlot).slot;
            }
        return ItemSlot.INVENTORY;
    }

    public static ItemSlot EquipItem(IEquippable item, ClassHeroRef heroRef, CoreContext ctx)
    {
        return EquipItem(item, ctx.EquipedItems(heroRef.id), heroRef, true);
    }

    public static ItemSlot EquipItem(IEquippable item, Dictionary<ItemSlot, IEquippable> equipedItems, ClassHeroRef heroRef, bool replace)
    {
        return EquipItem(heroRef, item, equipedItems, replace);
    }

    /// <summary>
    /// Like WhereEquip, but it equips as well. With replace false and both usable slots occupied,
    /// nothing changes and INVENTORY is returned.
    /// </summary>
    public static ItemSlot EquipItem(ClassHeroRef heroRef, IEquippable item, Dictionary<ItemSlot, IEquippable> equipedItems, bool replace)
    {
        ItemSlot resultSlot = ItemSlot.INVENTORY;


        ItemTypeRef typeRef = item.GetItemTypeRef();
        if (typeRef.firstSlotUsers.Contains(heroRef) || typeRef.secondSlotUsers.Contains(heroRef))
        {
            if (typeRef.firstSlotUsers.Contains(heroRef))//first - is free?
            {
                if (equipedItems.ContainsKey(typeRef.firstSlot))//first is not free!
                {
                    if (typeRef.secondSlotUsers.Contains(heroRef) && !equipedItems.ContainsKey(typeRef.secondSlot))
                    {
                        resultSlot = item.Equip(heroRef.id, typeRef.secondSlot).slot;
                    }
                    else if (replace)
                    {
                        equipedItems[typeRef.firstSlot].UnEquip();//here we are goes inventory
                        resultSlot = item.Equip(heroRef.id, typeRef.firstSlot).slot;
                    }
                }
                else
                    resultSlot = item.Equip(heroRef.id, typeRef.firstSlot).slot;
            }
            else
            {
                if (equipedItems.ContainsKey(typeRef.secondSlot))
                {
                    if (replace)
                    {
                        equipedItems[typeRef.secondSlot].UnEquip();
                        resultSlot = item.Equip(heroRef.id, typeRef.secondSlot).slot;
                    }
                }
                else
                    resultSlot = item.Equip(heroRef.id, typeRef.secondSlot).slot;
            }
        }

        return resultSlot;
    }

    public static ItemSlot GetCompareSlot(ItemTypeRef typeRef, ClassHeroRef heroRef, CoreContext core)
    {
        ItemSlot slot = ItemSlot.INVENTORY;
        // For items that fit either of two slots, picks the equipped item to compare against.
        // Empty slots defer to the filled one. Otherwise it takes the weaker main value, with ties
        // or different properties going to the first slot.
        if (typeRef.firstSlotUsers.Contains(heroRef) && typeRef.secondSlotUsers.Contains(heroRef))
        {
            var map = core.EquipedItems(heroRef.id);
            IEquippable item1 = map.ContainsKey(typeRef.firstSlot) ? map[typeRef.firstSlot] : null;
            ItemProperties prop1 = item1 == null ? null : new ItemProperties(item1, core);
            
            IEquippable item2 = map.ContainsKey(typeRef.secondSlot) ? map[typeRef.secondSlot] : null;
            ItemProperties prop2 = item2 == null ? null : new ItemProperties(item2, core);
            
            if (prop1 == null && prop2 == null)
            {
                slot = ItemSlot.INVENTORY;
            }
            else
            if (prop1 == null && prop2 != null)
            {
                slot = typeRef.secondSlot;
            }
            else
            if (prop1 != null && prop2 == null)
            {
                slot = typeRef.firstSlot;
            }
            else
            if (ItemProperties.Compare(prop1, prop2) < 0)
            {
                slot = typeRef.firstSlot;
            }
            else
            if (ItemProperties.Compare(prop1, prop2) > 0)
            {
                slot = typeRef.secondSlot;
            }
            else
            {
                slot = typeRef.firstSlot;
            }
        }
        else
        {
            slot = WhereEquip(typeRef, heroRef, core);
        }

        return slot;
    }

    public static void AddDefaulItems(string ownerId, CoreContext coreCtx)
    {
        // Adds copies, owned by ownerId, of every default item. Items of other types are skipped.
        List<IEquippable> allDefaultItems = ActorViewHelper.GetItemsWithDefaults(ownerId, coreCtx);
        allDefaultItems.ForEach(delegate(IEquippable i)
        {
            if (i is Item)
                coreCtx.entities.Add<Item>(new Item(i as Item) { ownerId = ownerId });
            if (i is RunicItem)
                coreCtx.entities.Add<RunicItem>(new RunicItem(i as RunicItem) { ownerId = ownerId });
        });
    }

    public static int GetItemXp(Item item)
    {
        // XP is looked up by rarity and upgrade level. Both must be within the configured tables.
        return Reference.cache.rarityRefs[(int)item.GetReference().rarity].itemXp[(int)item.upgrade];
    }
}
