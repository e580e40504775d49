// Stands in for the UI toolkit's 3D rectangle (Rect3D) used as a clipping area: four corners in space.
using UnityEngine;

public struct Rect3D
{
	Vector3 _tl, _tr, _bl;

	/// <summary>Sets the rect from its top-left, top-right and bottom-left corners.</summary>
	public void FromPoints(Vector3 tl, Vector3 tr, Vector3 bl)
	{
		_tl = tl;
		_tr = tr;
		_bl = bl;
	}

	/// <summary>Transforms the corners by matrix (position, rotation, scale; no projection).</summary>
	public void MultFast(Matrix4x4 matrix)
	{
		_tl = matrix.MultiplyPoint3x4(_tl);
		_tr = matrix.MultiplyPoint3x4(_tr);
		_bl = matrix.MultiplyPoint3x4(_bl);
	}
}
