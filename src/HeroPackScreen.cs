using UnityEngine;

/// <summary>
/// Screen of the hero packs for sale, opened on one hero class.
/// </summary>
public class HeroPackScreen : UIScreen
{
    public HeroPackScreen(UIContext context) : base(context) {}

    /// <summary>
    /// Shows the pack of the hero class.
    /// </summary>
    public void SetCurrentHero(string classHeroId)
    {
        SetCurrentHero(classHeroId, false);
    }

    /// <summary>
    /// Shows the pack of the hero class; fromHeroInfo marks a hero opened from the hero info view.
    /// </summary>
    public void SetCurrentHero(string classHeroId, bool fromHeroInfo)
    {
        throw new System.NotImplementedException();
    }

    public override void SetCurrentHero(Hero hero)
    {
        throw new System.NotImplementedException();
    }

    public override void OnBackButtonPressed()
    {
        throw new System.NotImplementedException();
    }

    public override string Name() { return "Packs"; }

    protected override string GetLocalizationName()
    {
        return Zenmetor.Localization.Strings.GetString("Packs");
    }

    protected override string PrefabName() { return "HeroPackScreen"; }
}
