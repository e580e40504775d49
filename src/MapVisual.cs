/*
 * Base for map visuals that are set up from one string value.
 */
using UnityEngine;

public abstract class MapVisual : MonoBehaviour
{
	public abstract void SetProperty( string propertyValue ) ;
}
