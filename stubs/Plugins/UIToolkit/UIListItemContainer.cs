// Stands in for the UI toolkit's list item that holds other controls (UIListItemContainer): ScanChildren
// sizes it to the sprites under it.
using UnityEngine;

public class UIListItemContainer : ControlBase, IUIListObject, IUIContainer
{
	/// <summary>Sets the container's size to the box around the sprites under it (in this object's space,
	/// centred on it).</summary>
	public void ScanChildren()
	{
		float halfW = 0f, halfH = 0f;
		foreach (SpriteRoot s in GetComponentsInChildren<SpriteRoot>(true))
		{
			if (ReferenceEquals(s, this)) continue;
			Vector3 p = s.transform.position - transform.position + s.offset;
			halfW = Mathf.Max(halfW, Mathf.Abs(p.x) + s.width / 2f);
			halfH = Mathf.Max(halfH, Mathf.Abs(p.y) + s.height / 2f);
		}
		SetSize(halfW * 2f, halfH * 2f);
	}
}
