// Stands in for the UI toolkit's list item that holds other controls (UIListItemContainer): ScanChildren
// takes the child controls into it and sizes it to the sprites under it.
using System.Collections.Generic;
using UnityEngine;

public class UIListItemContainer : ControlBase, IUIListObject, IUIContainer
{
	readonly List<IUIObject> _controls = new List<IUIObject>();

	/// <summary>The child controls found by the last ScanChildren.</summary>
	public List<IUIObject> controls { get { return _controls; } }

	/// <summary>Takes the controls under this object into the container and sets its size to the box around
	/// the sprites under it (in this object's space, centred on it).</summary>
	public void ScanChildren()
	{
		_controls.Clear();
		foreach (MonoBehaviour mb in GetComponentsInChildren<MonoBehaviour>(true))
		{
			IUIObject c = mb as IUIObject;
			if (c == null || ReferenceEquals(mb, this)) continue;
			if (c.RequestContainership(this)) _controls.Add(c);
		}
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
