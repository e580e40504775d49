using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// View of the hero packs screen: the hero class's portrait and name and a row with a plate for
/// each of its packs; a plate's buy button raises OnBuyPressed with the pack.
/// </summary>
public class HeroPackScreenGUI : MonoBehaviour
{
    public HeroPortraitStd portrait;
    public SpriteText heroName;
    public UISpritesAlligner packsAlligner;

    public event Action<HeroPackShopItem> OnBuyPressed;

    /// <summary>
    /// Shows the class and its packs in place of what was shown.
    /// </summary>
    public void Show(UIContext context, ClassHeroRef heroRef, List<HeroPackShopItem> packs, bool canBuy)
    {
        portrait.SetContent(heroRef);
        portrait.selected = false;
        heroName.Text = heroRef.name;

        packsAlligner.Reset();
        foreach (HeroPackShopItem pack in packs)
        {
            HeroPackPlate plate = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "HeroPackPlate").GetComponent<HeroPackPlate>();
            plate.SetContent(context, pack, canBuy);
            plate.OnBuyPressed += Handle_BuyPressed;
            packsAlligner.AddObject(plate.gameObject);
        }
    }

    private void Handle_BuyPressed(HeroPackShopItem pack)
    {
        LangUtils.InvokeEvent(OnBuyPressed, pack);
    }

    private void OnDestroy()
    {
        OnBuyPressed = null;
    }
}
