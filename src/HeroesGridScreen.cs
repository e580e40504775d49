using UnityEngine;

/// <summary>
/// Screen of the grid of all hero classes, owned or for sale.
/// </summary>
public class HeroesGridScreen : UIScreen
{
    public HeroesGridScreen(UIContext context) : base(context) {}

    public override void SetCurrentHero(Hero hero)
    {
        throw new System.NotImplementedException();
    }

    public override void OnBackButtonPressed()
    {
        throw new System.NotImplementedException();
    }

    public override string Name() { return "Heroes"; }

    protected override string GetLocalizationName()
    {
        return Zenmetor.Localization.Strings.GetString("Heroes");
    }

    protected override string PrefabName() { return "HeroesGridScreen"; }
}
