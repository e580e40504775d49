// Stands in for the UI toolkit's scroll list (UIScrollList): the items in order, laid out one after another
// along the list's axis, and the scroll position (0 = start, 1 = end) over the part that doesn't fit.
using System.Collections.Generic;
using UnityEngine;

public class UIScrollList : ControlBase
{
	public enum ORIENTATION { HORIZONTAL, VERTICAL }

	public ORIENTATION orientation = ORIENTATION.HORIZONTAL;
	/// <summary>Size of the visible window.</summary>
	public Vector2 viewableArea;
	/// <summary>Gap between neighbouring items.</summary>
	public float itemSpacing;

	readonly List<IUIListObject> _items = new List<IUIListObject>();
	float _scrollPos;
	float _contentExtents;

	public int Count { get { return _items.Count; } }

	/// <summary>Position 0..1 within the part of the content that doesn't fit the viewable area.</summary>
	public float ScrollPosition { get { return _scrollPos; } set { ScrollListTo(value); } }

	/// <summary>Length of all items with their spacing along the list's axis.</summary>
	public float ContentExtents { get { return _contentExtents; } }

	public IUIListObject GetItem(int index)
	{
		return index >= 0 && index < _items.Count ? _items[index] : null;
	}

	public void AddItem(IUIListObject item) { InsertItem(item, _items.Count); }

	/// <summary>Puts item at index (moving it there when the list holds it already).</summary>
	public void InsertItem(IUIListObject item, int index)
	{
		item.transform.parent = transform;
		_items.Remove(item);
		_items.Insert(Mathf.Clamp(index, 0, _items.Count), item);
		RepositionItems();
	}

	public void RemoveItem(int index, bool destroy)
	{
		if (index < 0 || index >= _items.Count) return;
		IUIListObject item = _items[index];
		_items.RemoveAt(index);
		if (destroy) Destroy(item.gameObject);
		RepositionItems();
	}

	public void RemoveItem(IUIListObject item, bool destroy) { RemoveItem(_items.IndexOf(item), destroy); }

	public void ClearList(bool destroy)
	{
		if (destroy) foreach (IUIListObject item in _items) Destroy(item.gameObject);
		_items.Clear();
		RepositionItems();
	}

	static float Extent(IUIListObject item, bool horizontal)
	{
		SpriteRoot s = item as SpriteRoot;
		return s == null ? 0f : horizontal ? s.width : s.height;
	}

	/// <summary>Lays the items out from the start of the viewable area, shifted by the scroll position.</summary>
	public void RepositionItems()
	{
		bool horizontal = orientation == ORIENTATION.HORIZONTAL;
		_contentExtents = 0f;
		for (int i = 0; i < _items.Count; ++i)
			_contentExtents += Extent(_items[i], horizontal) + (i > 0 ? itemSpacing : 0f);
		_scrollPos = Mathf.Clamp01(_scrollPos);
		float view = horizontal ? viewableArea.x : viewableArea.y;
		float shift = _scrollPos * Mathf.Max(0f, _contentExtents - view);
		float cursor = -view / 2f - shift;
		foreach (IUIListObject item in _items)
		{
			float e = Extent(item, horizontal);
			Vector3 p = item.transform.localPosition;
			if (horizontal) p.x = cursor + e / 2f;
			else p.y = -(cursor + e / 2f);
			item.transform.localPosition = p;
			cursor += e + itemSpacing;
		}
	}

	public void ScrollListTo(float pos)
	{
		_scrollPos = Mathf.Clamp01(pos);
		RepositionItems();
	}

	/// <summary>Scrolls so that the item at index starts at the start of the viewable area, as far as the
	/// content allows. The move is made at once; scrollTime is the time the toolkit would animate it over.</summary>
	public void ScrollToItem(int index, float scrollTime)
	{
		bool horizontal = orientation == ORIENTATION.HORIZONTAL;
		float start = 0f;
		for (int i = 0; i < index && i < _items.Count; ++i) start += Extent(_items[i], horizontal) + itemSpacing;
		float range = _contentExtents - (horizontal ? viewableArea.x : viewableArea.y);
		ScrollListTo(range > 0f ? start / range : 0f);
	}

	/// <summary>A drag moves the content with the pointer (one unit of pointer travel per unit of content).</summary>
	public override void OnInput(ref POINTER_INFO ptr)
	{
		base.OnInput(ref ptr);
		if (!controlIsEnabled || ptr.evt != POINTER_INFO.INPUT_EVENT.DRAG) return;
		bool horizontal = orientation == ORIENTATION.HORIZONTAL;
		float range = _contentExtents - (horizontal ? viewableArea.x : viewableArea.y);
		if (range > 0f) ScrollListTo(_scrollPos + (horizontal ? -ptr.inputDelta.x : ptr.inputDelta.y) / range);
	}

	/// <summary>Brings layout and scroll range up to date with the items and the viewable area.</summary>
	public void UpdateCamera() { RepositionItems(); }

	public void SetupCameraAndSizes() { RepositionItems(); }
}
