using UnityEngine;

/// <summary>
/// Holds, on a slot button of the equipment screen, the equiping slot set up for it.
/// </summary>
public class EquipingSlotInitializer : MonoBehaviour
{
    public EquipingSlot slot;

    public EquipingSlot GetSlot()
    {
        return slot;
    }
}
