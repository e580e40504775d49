// Stands in for the system-font text component (SysFontText), which shows text in a device font; here it
// only holds the text.
using UnityEngine;

public class SysFontText : MonoBehaviour
{
	[SerializeField] string _text = string.Empty;

	public string Text { get { return _text; } set { _text = value ?? string.Empty; } }
}
