using UnityEngine;

/// <summary>
/// Keeps the label beside it inside a box: Scale shrinks the character size so the text is
/// no wider than maxWidth and its lines no taller than maxHeight, and never grows it past the
/// size the label was made with. A limit of 0 is no limit.
/// </summary>
[RequireComponent(typeof(SpriteText))]
public class TextScale : MonoBehaviour
{
    public float maxWidth;
    public float maxHeight;

    private SpriteText _text;
    private float _baseCharacterSize = -1f;

    /// <summary>
    /// Fits the label's current text to the box.
    /// </summary>
    public void Scale()
    {
        if (_text == null)
        {
            _text = GetComponent<SpriteText>();
        }
        if (_baseCharacterSize < 0f)
        {
            _baseCharacterSize = _text.characterSize;
        }
        _text.characterSize = _baseCharacterSize;

        float factor = 1f;
        float width = _text.TotalWidth;
        if (maxWidth > 0f && width > maxWidth)
        {
            factor = Mathf.Min(factor, maxWidth / width);
        }
        float height = _text.Text.Split('\n').Length * _baseCharacterSize;
        if (maxHeight > 0f && height > maxHeight)
        {
            factor = Mathf.Min(factor, maxHeight / height);
        }
        _text.characterSize = _baseCharacterSize * factor;
    }
}
