/// <summary>
/// Slot buttons of the equipment screen; one equip position can show in several of them.
/// NONE is no slot.
/// </summary>
public enum ItemSlotGUI
{
    NONE,
    HEAD,
    BODY,
    FEETS,
    MAIN_HAND,
    OFF_HAND,
    JEWEL_1,
    JEWEL_2,
}
