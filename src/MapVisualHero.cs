/*
 * Shows a hero portrait on the map, loading its texture from the given value.
 */
using UnityEngine;

public class MapVisualHero : MapVisual
{
	//
	// Assets
	//
	public SimpleSprite portraitSprite;
	public PackedSprite background;

	private void Awake()
	{
		// Swaps in a material built from the named shader and keeps the previous main texture.
		Renderer renderer = portraitSprite.gameObject.GetComponent<Renderer>();
		if ( renderer != null ) {
			Material oldMaterial = renderer.material;
			renderer.material = new Material( Shader.Find( "EpicHeroes/UI/Map/MapUI_T+1" ) );
			renderer.material.mainTexture = oldMaterial.mainTexture;
		}
	}

	public override void SetProperty( string propertyValue )
	{
		// A missing texture leaves the current portrait unchanged.
		string textureName = App.uiTexturesPath + "Heroes/" + propertyValue + "Std";

		Texture2D texture = AssetBundlesUtils.CheckLoadAndInstantiateTexture( textureName );
		if ( texture != null ) {
			portraitSprite.SetTexture( texture );
			portraitSprite.SetUVs( new Rect( 0.0F, 0.0F, 1.0F, 1.0F ) );
		}
	}
}
