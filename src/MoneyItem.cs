/*
 * Shows a currency amount as text. CreateSC and CreateHC each instantiate a different prefab from
 * the UI path and return the game object, leaving the quantity for the caller to set.
 */
using UnityEngine;

public class MoneyItem : MonoBehaviour 
{
	public SpriteText quantityText;
	public PackedSprite background;
	public PackedSprite icon;

	//---------------------------------------------------------------------
	public void SetQuantity(int quantity)
	{
		quantityText.Text = quantity.ToString();
	}

    //---------------------------------------------------------------------

    public static GameObject CreateSC()
    {
        return AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "MoneyItem");
    }

    //---------------------------------------------------------------------

    public static GameObject CreateHC()
    {
        return AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "GemsItem");
    }
}
