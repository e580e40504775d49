// Stands in for the UI toolkit's screen-placement component (EZScreenPlacement), which keeps an object at a
// place on the screen of its render camera.
using UnityEngine;

public class EZScreenPlacement : MonoBehaviour
{
	/// <summary>The camera whose screen the object is placed on.</summary>
	public Camera RenderCamera { get; set; }
}
