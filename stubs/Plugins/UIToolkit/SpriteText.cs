// Stands in for the UI toolkit's bitmap-font text (SpriteText): text, colour, wrapping width, clipping and
// a hidden flag. Without font data every character advances characterSize * characterSpacing.
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	[SerializeField] string _text = string.Empty;
	[SerializeField] Color _color = Color.white;
	[SerializeField] bool _hidden;
	Rect3D _clippingRect;
	bool _clipped;

	/// <summary>Character height in EZ units, and the advance of one character as a fraction of it.</summary>
	public float characterSize = 16f;
	public float characterSpacing = 1f;
	/// <summary>Width the text wraps at; 0 means no wrapping.</summary>
	public float maxWidth;

	public string Text { get { return _text; } set { _text = value ?? string.Empty; } }

	public Color Color { get { return _color; } set { _color = value; } }
	public void SetColor(Color c) { _color = c; }

	public void Hide(bool tf) { _hidden = tf; }
	public bool IsHidden() { return _hidden; }

	/// <summary>Width of the widest line as laid out (at most maxWidth when that is set).</summary>
	public float TotalWidth
	{
		get
		{
			float advance = characterSize * characterSpacing, widest = 0f;
			foreach (string line in _text.Split('\n'))
				widest = Mathf.Max(widest, line.Length * advance);
			return maxWidth > 0f ? Mathf.Min(widest, maxWidth) : widest;
		}
	}

	/// <summary>The renderer the text would draw with; one is added when the object has none.</summary>
	public new Renderer renderer
	{
		get
		{
			Renderer r = GetComponent<Renderer>();
			return r != null ? r : gameObject.AddComponent<MeshRenderer>();
		}
	}

	public Rect3D ClippingRect { get { return _clippingRect; } set { _clippingRect = value; _clipped = true; } }
	public bool IsClipped { get { return _clipped; } }
	public void Unclip() { _clipped = false; }
}
