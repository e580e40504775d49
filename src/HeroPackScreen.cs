using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Screen of the hero packs for sale, opened on one hero class: the class and the store's packs
/// of it, each with its level and price and a buy button while the hero can be bought.
/// </summary>
public class HeroPackScreen : UIScreen
{
    private HeroPackScreenGUI _gui;
    private ClassHeroRef _heroRef;
    private bool _fromHeroInfo;

    public HeroPackScreen(UIContext context) : base(context) {}

    public override void Init(Transform uiCamera)
    {
        base.Init(uiCamera);

        _gui = _screenPrefab.GetComponent<HeroPackScreenGUI>();
        _gui.OnBuyPressed += BuyPack;
    }

    /// <summary>
    /// Shows the pack of the hero class.
    /// </summary>
    public void SetCurrentHero(string classHeroId)
    {
        SetCurrentHero(classHeroId, false);
    }

    /// <summary>
    /// Shows the pack of the hero class; fromHeroInfo marks a hero opened from the hero info view,
    /// which is shown for its information only, with no buying.
    /// </summary>
    public void SetCurrentHero(string classHeroId, bool fromHeroInfo)
    {
        _heroRef = Reference.Get<ClassHeroRef>(classHeroId);
        _fromHeroInfo = fromHeroInfo;
        ShowPacks();
    }

    /// <summary>
    /// A hero shows the packs of its class. With none the screen shows the class it was set to,
    /// and at first the class of the store's first pack.
    /// </summary>
    public override void SetCurrentHero(Hero hero)
    {
        if (hero != null)
        {
            SetCurrentHero(hero.refId, false);
            return;
        }

        if (_heroRef == null)
        {
            List<HeroPackShopItem> packs = GetPacks();
            if (packs.Count > 0)
            {
                _heroRef = Reference.Get<ClassHeroRef>(Reference.Get<HeroPackRef>(packs[0].id).heroRef);
            }
        }
        ShowPacks();
    }

    public override void OnBackButtonPressed()
    {
        if (_context.backToMap)
        {
            _context.backToMap = false;
            _context.app.SwitchToMapFromUI();
        }
        else
        {
            _context.SwitchScreenTo("Heroes");
        }
    }

    public override string Name() { return "Packs"; }

    protected override string GetLocalizationName()
    {
        return Zenmetor.Localization.Strings.GetString("Packs");
    }

    protected override string PrefabName() { return "HeroPackScreen"; }

    /// <summary>
    /// The hero packs of the store, in its order.
    /// </summary>
    private List<HeroPackShopItem> GetPacks()
    {
        List<HeroPackShopItem> packs = new List<HeroPackShopItem>();
        ShopConfigGroup group = _context.shopConfig.groups[(int)ShopGroupIdentifiers.HEROES];
        foreach (ShopConfigGroup.Reference itemRef in group.itemRefs)
        {
            packs.Add(itemRef.item as HeroPackShopItem);
        }
        return packs;
    }

    /// <summary>
    /// Shows the current class and its packs once the screen is up; a hero the player has, or one
    /// shown from its info, can't be bought.
    /// </summary>
    private void ShowPacks()
    {
        if (!started || _heroRef == null)
        {
            return;
        }

        List<HeroPackShopItem> packs = GetPacks();
        packs.RemoveAll(pack => Reference.Get<HeroPackRef>(pack.id).heroRef != _heroRef.id);

        bool canBuy = !_fromHeroInfo && !_context.app.coreCtx.IsThereHeroById(_heroRef.id);
        _gui.Show(_context, _heroRef, packs, canBuy);
    }

    /// <summary>
    /// Takes the pack's price, or offers the currency purchase when the player can't pay it, and
    /// gives the player the pack's hero.
    /// </summary>
    private void BuyPack(HeroPackShopItem pack)
    {
        HeroPackRef packRef = Reference.Get<HeroPackRef>(pack.id);
        if (StandardDialog.CanBuyDialog(_context.app, pack.currency == "hard", pack.Price(_context), pack.id))
        {
            _context.app.coreCtx.AddHero(packRef, true);
            _context.app.saveFlags.Set(SaveManager.SaveType.Core);
            ShowPacks();
        }
    }
}
