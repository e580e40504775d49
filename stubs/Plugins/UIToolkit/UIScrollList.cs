// Stands in for the UI toolkit's scroll list (UIScrollList): the items in order, laid out side by side
// from left to right, and the scroll position (0 = start, 1 = end) over the part that doesn't fit.
using System.Collections.Generic;
using UnityEngine;

public class UIScrollList : ControlBase
{
	/// <summary>Size of the visible window.</summary>
	public Vector2 viewableArea;

	readonly List<IUIListObject> _items = new List<IUIListObject>();
	float _scrollPos;
	float _contentExtents;

	public int Count { get { return _items.Count; } }

	/// <summary>Position 0..1 within the part of the content that doesn't fit the viewable area.</summary>
	public float ScrollPosition { get { return _scrollPos; } }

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

	public void ClearList(bool destroy)
	{
		if (destroy) foreach (IUIListObject item in _items) Destroy(item.gameObject);
		_items.Clear();
		RepositionItems();
	}

	static float Extent(IUIListObject item)
	{
		SpriteRoot s = item as SpriteRoot;
		return s == null ? 0f : s.width;
	}

	/// <summary>Lays the items out from the left of the viewable area, shifted by the scroll position.</summary>
	public void RepositionItems()
	{
		_contentExtents = 0f;
		foreach (IUIListObject item in _items) _contentExtents += Extent(item);
		_scrollPos = Mathf.Clamp01(_scrollPos);
		float shift = _scrollPos * Mathf.Max(0f, _contentExtents - viewableArea.x);
		float cursor = -viewableArea.x / 2f - shift;
		foreach (IUIListObject item in _items)
		{
			float e = Extent(item);
			Vector3 p = item.transform.localPosition;
			p.x = cursor + e / 2f;
			item.transform.localPosition = p;
			cursor += e;
		}
	}

	public void ScrollListTo(float pos)
	{
		_scrollPos = Mathf.Clamp01(pos);
		RepositionItems();
	}

	/// <summary>Scrolls so that the item at index starts at the left of the viewable area, as far as the
	/// content allows. The move is made at once; scrollTime is the time the toolkit would animate it over.</summary>
	public void ScrollToItem(int index, float scrollTime)
	{
		float start = 0f;
		for (int i = 0; i < index && i < _items.Count; ++i) start += Extent(_items[i]);
		float range = _contentExtents - viewableArea.x;
		ScrollListTo(range > 0f ? start / range : 0f);
	}

	/// <summary>Brings layout and scroll range up to date with the items and the viewable area.</summary>
	public void UpdateCamera() { RepositionItems(); }

	public void SetupCameraAndSizes() { RepositionItems(); }
}
