using System;
using UnityEngine;

/// <summary>
/// Row of the inventory and store list: an item with its price and the buttons for what can be
/// done with it, each raising its event with the row's item.
/// </summary>
public class ItemStoreElement : MonoBehaviour
{
    /// <summary>
    /// Placeholders of the row's buttons.
    /// </summary>
    [Serializable]
    public class ButtonsPlate
    {
        public GameObject bottomButtonPlaceholder;
    }

    public event Action<MetaItem> SellButtonPressed;
    public event Action<MetaItem> EquipButtonPressed;
    public event Action<MetaItem> BuyButtonPressed;
    public event Action<MetaItem> UpgradeButtonPressed;
    public event Action<MetaItem> UnequipButtonPressed;
    public event Action<MetaItem> ItemButtonPressed;
    public event Action<MetaItem> OpenBoxButtonPressed;
    public event Action<MetaItem> AddToFusePressed;
    public event Action<MetaItem> RemoveFromeFusePressed;

    public ButtonsPlate buttonsPlate;

    /// <summary>
    /// Shows the item, compared with the one the hero wears in its slot (may be null).
    /// </summary>
    public void SetItem(MetaItem metaItem, MetaItem compareItem = null)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Drags on the row's buttons move this list.
    /// </summary>
    public void SetScrollList(IUIObject scrollList)
    {
        foreach (ButtonProcessor button in GetComponentsInChildren<ButtonProcessor>())
        {
            button.SetScrollList(scrollList);
        }
    }
}
