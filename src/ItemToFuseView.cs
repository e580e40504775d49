using System;
using UnityEngine;

/// <summary>
/// One place of the fusing row: the item put into it, a close button that raises
/// OnCloseButtonPressed, and a flash when an item lands.
/// </summary>
public class ItemToFuseView : MonoBehaviour
{
    public event Action<ItemToFuseView> OnCloseButtonPressed;

    public ButtonProcessor closeButton;

    private MetaItem _item;

    /// <summary>
    /// The item in this place, or null when it is empty.
    /// </summary>
    public MetaItem item
    {
        get { return _item; }
    }

    /// <summary>
    /// Darkens the place (while the runic item is ready to evolve).
    /// </summary>
    public bool dark
    {
        set { throw new System.NotImplementedException(); }
    }

    /// <summary>
    /// Puts the item in (null empties the place).
    /// </summary>
    public void SetItem(MetaItem metaItem)
    {
        throw new System.NotImplementedException();
    }

    public void Flash()
    {
        throw new System.NotImplementedException();
    }

    void Awake()
    {
        closeButton.OnButtonPressed += Handle_CloseButtonPressed;
    }

    private void Handle_CloseButtonPressed()
    {
        LangUtils.InvokeEvent(OnCloseButtonPressed, this);
    }
}
