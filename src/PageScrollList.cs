using System;
using UnityEngine;

/// <summary>
/// Scroll list of many same rows that keeps only the rows in view: EventFillData asks for a row
/// to be filled with the data at an index when it comes into view, and EventFreeData tells that
/// it left.
/// </summary>
public class PageScrollList : UIScrollList
{
    public Action<IUIObject, int> EventFillData;
    public Action<IUIObject, int> EventFreeData;

    /// <summary>
    /// UI prefab of one row; its root is the list item that holds the row's controls.
    /// </summary>
    public string itemPrefabName;

    private int _count;
    private int _firstIndex;

    /// <summary>
    /// Makes the list hold count rows.
    /// </summary>
    public void Init(int count)
    {
        FreeItems();
        _count = count;
        _firstIndex = 0;

        // Rows are made until they cover the view (the last one partly in view); rows with no size
        // all fit.
        float extent = 0f;
        while (Count < _count && extent <= viewableArea.x)
        {
            GameObject row = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + itemPrefabName);
            IUIListObject item = row.GetComponent(typeof(IUIListObject)) as IUIListObject;
            AddItem(item);
            extent += RowExtent(item);
        }

        for (int i = 0; i < Count; ++i)
        {
            LangUtils.InvokeEvent(EventFillData, GetItem(i), _firstIndex + i);
        }
    }

    /// <summary>
    /// Frees every row.
    /// </summary>
    public void FreeItems()
    {
        for (int i = 0; i < Count; ++i)
        {
            LangUtils.InvokeEvent(EventFreeData, GetItem(i), _firstIndex + i);
        }
        ClearList(true);
        _count = 0;
        _firstIndex = 0;
    }

    /// <summary>
    /// Index of the first row in view.
    /// </summary>
    public int GetCurrentIndex()
    {
        return _firstIndex;
    }

    /// <summary>
    /// Brings the row at index to the start of the view, as far as the rows after it allow, and
    /// fills the rows with the data they show from there.
    /// </summary>
    public void ScrollToItemIndexInstantly(int index)
    {
        int firstIndex = Mathf.Clamp(index, 0, Mathf.Max(0, _count - Count));
        if (firstIndex == _firstIndex)
        {
            return;
        }

        for (int i = 0; i < Count; ++i)
        {
            LangUtils.InvokeEvent(EventFreeData, GetItem(i), _firstIndex + i);
        }
        _firstIndex = firstIndex;
        for (int i = 0; i < Count; ++i)
        {
            LangUtils.InvokeEvent(EventFillData, GetItem(i), _firstIndex + i);
        }
    }

    private static float RowExtent(IUIListObject item)
    {
        SpriteRoot sprite = item as SpriteRoot;
        return sprite == null ? 0f : sprite.width;
    }
}
