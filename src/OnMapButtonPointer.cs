/*
 * Shows a pointer label beside a map button and destroys itself on the first press of that button.
 */
using UnityEngine;

public class OnMapButtonPointer : MonoBehaviour
{
	public SpriteText label;
	public SlicedSprite background;
	public UIAnimationCurves curves;

	private ButtonProcessor _button;

	public void Initialize(ButtonProcessor button, string text)
	{
		_button = button;
		_button.OnButtonPressed += OnButtonPressed;
		label.Text = text;
		// A 100-wide label gives a background width of 230 and a label x of -138.
		float width = label.TotalWidth + 130;
		label.transform.localPosition = new Vector3(-width/2-23, label.transform.localPosition.y, label.transform.localPosition.z);
		background.SetWidth(width);

		curves.CollectElements();
		curves.Play();
	}

	private void OnButtonPressed()
	{
		_button.OnButtonPressed -= OnButtonPressed;
		GameObject.Destroy(this.gameObject);
	}
}
