/*
 * Marks a star active by putting activeStar on the UI layer, and inactive by moving it to layer 0.
 */
using UnityEngine;

[RequireComponent (typeof(PackedSprite))]
public class Star : MonoBehaviour 
{
	public PackedSprite activeStar;
	
	public void Activate()
	{
		activeStar.gameObject.layer = UIContext.UI_LAYER_ID;
	}
	
	public void Deactivate()
	{
		activeStar.gameObject.layer = 0;
	}
}
