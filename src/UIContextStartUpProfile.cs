/// <summary>
/// Adds UI start-up options to the context start-up profile; the strings default to empty and the
/// inventory slot to NONE.
/// </summary>
public class UIContextStartUpProfile : ContextStartUpProfile {
    public bool debugStore;
    public bool fastExit;
    public bool openRunicInfo;
    
    public string currentClassHeroId = string.Empty;
    public string screenNameToStart = string.Empty;
    public ItemSlotGUI currentInventorySlot = ItemSlotGUI.NONE;    
    public string specialDiscountHeroRefID = string.Empty;
}
