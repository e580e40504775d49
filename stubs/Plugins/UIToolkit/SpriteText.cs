// Stands in for the UI toolkit's bitmap-font text (SpriteText): text, colour, wrapping width and clipping.
// Without font data every character advances characterSize.
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	[SerializeField] string _text = string.Empty;
	[SerializeField] Color _color = Color.white;
	Rect3D _clippingRect;
	bool _clipped;

	/// <summary>Character height in EZ units, and the advance of one character.</summary>
	public float characterSize = 16f;
	/// <summary>Width the text wraps at; 0 means no wrapping.</summary>
	public float maxWidth;

	public string Text { get { return _text; } set { _text = value ?? string.Empty; } }

	public Color Color { get { return _color; } set { _color = value; } }
	public void SetColor(Color c) { _color = c; }

	/// <summary>Width of the widest line as laid out (at most maxWidth when that is set).</summary>
	public float TotalWidth
	{
		get
		{
			float widest = 0f;
			foreach (string line in _text.Split('\n'))
				widest = Mathf.Max(widest, line.Length * characterSize);
			return maxWidth > 0f ? Mathf.Min(widest, maxWidth) : widest;
		}
	}

	public Rect3D ClippingRect { get { return _clippingRect; } set { _clippingRect = value; _clipped = true; } }
	public void Unclip() { _clipped = false; }
}
