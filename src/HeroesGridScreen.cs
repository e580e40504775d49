using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Screen of the grid of all hero classes, owned or for sale. Its cells hire a hero (on the packs
/// screen), put him in the party or take him out, train him (and speed the training up), open his
/// skills to spend points, or show a hero of the events; a finished training levels the hero up.
/// </summary>
public class HeroesGridScreen : UIScreen
{
    /// <summary>
    /// The party takes the slots -1 to -4.
    /// </summary>
    private const int PARTY_SIZE = 4;

    private HeroesGrid _grid;

    public HeroesGridScreen(UIContext context) : base(context) {}

    /// <summary>
    /// The grid copies its handlers into each cell when it makes the cell, so they are subscribed
    /// before the first UpdateContent; the grid gets its content at once, as it polls the heroes'
    /// trainings every frame from its first.
    /// </summary>
    public override void Init(Transform uiCamera)
    {
        base.Init(uiCamera);

        _grid = _screenPrefab.GetComponent<HeroesGrid>();
        _grid.OnHeroHireAttempt += Handle_HireAttempt;
        _grid.OnHeroAssignAttempt += Handle_AssignAttempt;
        _grid.OnHeroDismissAttempt += Handle_DismissAttempt;
        _grid.OnHeroTrainAttempt += Handle_TrainAttempt;
        _grid.OnHeroTrainSpeedUpAttempt += Handle_TrainSpeedUpAttempt;
        _grid.OnHeroSpendPointsAttempt += Handle_SpendPointsAttempt;
        _grid.OnHeroInfoAttempt += Handle_InfoAttempt;
        _grid.OnHeroNonContextClick += Handle_NonContextClick;
        _grid.OnHeroTrainFinished += Handle_TrainFinished;
        _grid.OnHeroLevelUpCollect += Handle_LevelUpCollect;

        UpdateContent();
    }

    /// <summary>
    /// The cells are brought up to date each time the screen shows (a hero may have been hired,
    /// have gained experience or finished a training meanwhile).
    /// </summary>
    public override void StartUp()
    {
        base.StartUp();
        UpdateContent();
    }

    /// <summary>
    /// The grid scrolls to the hero's cell and flashes it (a hero just hired has his cell only
    /// once the grid is brought up to date).
    /// </summary>
    public override void SetCurrentHero(Hero hero)
    {
        if (hero == null || _grid.FindItem(hero) == null)
        {
            return;
        }
        _grid.ScrollToSpecifiedHero(hero);
        _grid.HightlightSpecifiedHero(hero);
    }

    /// <summary>
    /// The heroes screen is the first of the UI screens: back leaves for the map.
    /// </summary>
    public override void OnBackButtonPressed()
    {
        _context.app.SwitchToMapFromUI();
    }

    public override string Name() { return "Heroes"; }

    protected override string GetLocalizationName()
    {
        return Zenmetor.Localization.Strings.GetString("Heroes");
    }

    protected override string PrefabName() { return "HeroesGridScreen"; }

    private void UpdateContent()
    {
        _grid.UpdateContent(_context.app.coreCtx, _context);
    }

    /// <summary>
    /// A hero is hired on the packs screen, opened on his class.
    /// </summary>
    private void Handle_HireAttempt(HeroesGridItem item)
    {
        GameAnalytics.Log_HERO_HIRE_TAP(item.heroRef.id);
        _context.SwitchScreenTo("Packs");
        _context.GetScreen<HeroPackScreen>().SetCurrentHero(item.heroRef.id);
    }

    /// <summary>
    /// The hero takes the first free party slot; with the party full, its heroes flash (one of
    /// them has to be dismissed first).
    /// </summary>
    private void Handle_AssignAttempt(HeroesGridItem item)
    {
        Dictionary<int, Hero> party = _context.app.coreCtx.GetHeroesInPartySlotDictionary();
        for (int slot = -1; slot >= -PARTY_SIZE; --slot)
        {
            if (!party.ContainsKey(slot))
            {
                item.hero.slot = slot;
                GameAnalytics.Log_HERO_ADDED(item.hero.refId);
                _context.app.saveFlags.Set(SaveManager.SaveType.Core);
                UpdateContent();
                return;
            }
        }

        foreach (Hero hero in party.Values)
        {
            _grid.HightlightSpecifiedHero(hero);
        }
    }

    /// <summary>
    /// The hero leaves the party for the first reserve slot no hero holds. The last hero of the
    /// party stays (a battle needs one) and only flashes.
    /// </summary>
    private void Handle_DismissAttempt(HeroesGridItem item)
    {
        CoreContext core = _context.app.coreCtx;
        if (core.heroesInParty.Get().Count <= 1)
        {
            item.gui.Flash();
            return;
        }

        int slot = 0;
        while (core.heroes.Get().Exists(h => h.slot == slot))
        {
            slot++;
        }
        item.hero.slot = slot;
        _context.app.saveFlags.Set(SaveManager.SaveType.Core);
        UpdateContent();
    }

    /// <summary>
    /// The train dialog takes the next level's price; its train button starts the training for
    /// the next level's time.
    /// </summary>
    private void Handle_TrainAttempt(HeroesGridItem item)
    {
        HeroTrainDialog dialog = HeroTrainDialog.ShowDialog(_context.app, item.hero);
        dialog.OnTrainButtonTap += price => StartTraining(item);
    }

    private void StartTraining(HeroesGridItem item)
    {
        ProgressLevelRef nextLevel = Reference.cache.heroLevelRefs[item.hero.level];
        item.hero.StartTraining(_context.app, nextLevel.timeSec);
        // A training state holds on to a finished training, so each training gets its own.
        item.trainingStateCalculator = new HeroTrainingState(item.hero, _context.app);
        UpdateContent();
    }

    /// <summary>
    /// The speed-up dialog shortens the training's timer; the grid sees the training end.
    /// </summary>
    private void Handle_TrainSpeedUpAttempt(HeroesGridItem item)
    {
        SpeedUpDialog.Show(_context.app, item.hero.trainingTimerId, "hero");
    }

    /// <summary>
    /// The skill points are spent on the hero's skills tree.
    /// </summary>
    private void Handle_SpendPointsAttempt(HeroesGridItem item)
    {
        _context.SwitchScreenTo("Skills", item.hero);
    }

    /// <summary>
    /// A hero of the events (not for sale) is shown on the skills screen as a hero the player
    /// doesn't have; back from there shows his packs, with no buying.
    /// </summary>
    private void Handle_InfoAttempt(HeroesGridItem item)
    {
        _context.GetScreen<SkillsTreeScreen>().heroToShow = new Hero()
        {
            id = SkillsTreeScreen.heroInfoId,
            refId = item.heroRef.id,
        };
        _context.SwitchScreenTo("Skills");
    }

    /// <summary>
    /// A tap on an owned hero's portrait makes him the current hero of the UI screens.
    /// </summary>
    private void Handle_NonContextClick(HeroesGridItem item)
    {
        if (item.hero != null)
        {
            _context.currentHero = item.hero;
        }
    }

    /// <summary>
    /// The level-up dialog shows: the training's timer goes and the hero gains his level.
    /// </summary>
    private void Handle_TrainFinished(HeroesGridItem item)
    {
        item.hero.CompleteTraining(_context.app);
        item.hero.LevelUp(_context.app.coreCtx);
        GameAnalytics.LogKontagent_LEVEL_UP_COMPLETED(item.hero);
        _context.app.saveFlags.Set(SaveManager.SaveType.Core);
    }

    /// <summary>
    /// Once the level-up is collected the cell shows the new level, and the skills tab the points
    /// it brought.
    /// </summary>
    private void Handle_LevelUpCollect(HeroesGridItem item)
    {
        CoreContext core = _context.app.coreCtx;
        _context.sharedBackground.SetScreenButtonValue("Skills", core.player.GetTotalUnspentSkillPoints(core));
        UpdateContent();
    }
}
