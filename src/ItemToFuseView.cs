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
    /// <summary>
    /// The picture of the item put in.
    /// </summary>
    public ItemView itemView;
    /// <summary>
    /// Shade over the place.
    /// </summary>
    public GameObject darkOverlay;

    private MetaItem _item;
    private TintColorFlash _flash = new TintColorFlash();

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
        set { UnityUtils.SetVisible(darkOverlay, value); }
    }

    /// <summary>
    /// Puts the item in (null empties the place): its picture and the close button that takes it
    /// out show only while the place holds one.
    /// </summary>
    public void SetItem(MetaItem metaItem)
    {
        _item = metaItem;
        if (metaItem == null)
        {
            itemView.ResetItem();
        }
        else
        {
            itemView.SetItem(metaItem.item);
        }
        UnityUtils.SetVisible(closeButton.gameObject, metaItem != null);
    }

    /// <summary>
    /// The item's picture flashes.
    /// </summary>
    public void Flash()
    {
        _flash.Start(App.Instance(), itemView.image.gameObject);
    }

    void Update()
    {
        _flash.Update();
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
