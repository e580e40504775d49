using System;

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
    /// Makes the list hold count rows.
    /// </summary>
    public void Init(int count)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Frees every row.
    /// </summary>
    public void FreeItems()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Index of the first row in view.
    /// </summary>
    public int GetCurrentIndex()
    {
        throw new System.NotImplementedException();
    }

    public void ScrollToItemIndexInstantly(int index)
    {
        throw new System.NotImplementedException();
    }
}
