using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dialog before a battle on the map: the battle, the party and what to do next, handed to the
/// result handler with its parameters.
/// </summary>
public class BattleStartDialog : AbstractDialog
{
    /// <summary>
    /// The party takes the slots -1 to -4.
    /// </summary>
    private const int PARTY_SIZE = 4;

    public enum Result
    {
        Back,
        Close,
        StartMission,
        BuyHero,
        SpendPoints,
        TrainHero,
        FinishTraining,
    }

    /// <summary>
    /// What goes with a result: the hero it is about and the battle's transition info.
    /// </summary>
    public class ResultParams
    {
        public string heroId;
        public BattleTransitionInfo battleTransitionInfo;
    }

    public SpriteText         titleText;
    public SpriteText         descriptionText;

    /// <summary>
    /// The party slots (HeroStartItem) are lined up here, slot -1 first.
    /// </summary>
    public UISpritesAlligner  partyAlligner;

    /// <summary>
    /// Every hero class, owned or vacant, as a HeroStartItemSmall row.
    /// </summary>
    public UIScrollList       heroesList;

    public UIButton           startButton;
    public UIButton           backButton;
    public UIButton           closeButton;

    private BattleTransitionInfo                _transitionInfo;
    private string                              _multiHeroId;
    private string                              _multiPackId;
    private Action<Result, ResultParams>        _resultHandler;

    private List<HeroStartItem>                 _partyItems = new List<HeroStartItem>();
    private List<HeroStartItemSmall>            _heroItems  = new List<HeroStartItemSmall>();

    /// <summary>
    /// Index of the party slot chosen for a change (slot -index-1), or -1 when none is.
    /// </summary>
    private int                                 _selectedPartyIndex = -1;

    protected override string GetPrefabName() { return "BattleStartDialog"; }

    public static BattleStartDialog ShowDialog(CoreContext core, string battleTitle, string battleId, BattleTransitionInfo transitionInfo,
        string multiHeroId, string multiPackId, Action<Result, ResultParams> resultHandler)
    {
        BattleStartDialog dialog = ShowDialog(core.app, "BattleStartDialog") as BattleStartDialog;
        dialog.Initialize(battleTitle, battleId, transitionInfo, multiHeroId, multiPackId, resultHandler);
        return dialog;
    }

    /// <summary>
    /// multiHeroId is the mission's required hero, multiPackId the hero it lets the player try
    /// (a preview hero fights in the first free slot); either may be empty.
    /// </summary>
    private void Initialize(string battleTitle, string battleId, BattleTransitionInfo transitionInfo,
        string multiHeroId, string multiPackId, Action<Result, ResultParams> resultHandler)
    {
        _transitionInfo = transitionInfo;
        _multiHeroId    = multiHeroId;
        _multiPackId    = multiPackId;
        _resultHandler  = resultHandler;

        _app.startBattleShown = true;

        titleText.Text       = battleTitle;
        descriptionText.Text = Reference.Get<BattleRef>(battleId).description;

        startButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnStartButtonPressed;
        backButton.GetComponent<ButtonProcessor>().OnButtonPressed  += OnBackButtonPressed;
        closeButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnCloseButtonPressed;

        for (int i = 0; i < PARTY_SIZE; i++)
        {
            HeroStartItem partyItem = AssetBundlesUtils.LoadAndInstantiateUIPrefab<HeroStartItem>();
            partyItem.Initialize(_app);
            partyItem.OnItemPressed += OnPartyItemPressed;
            partyItem.OnItemChange  += OnPartyItemPressed;
            partyItem.OnItemBuy     += OnPartyItemBuy;
            partyAlligner.AddObject(partyItem.gameObject);
            _partyItems.Add(partyItem);
        }

        foreach (ClassHeroRef classRef in Reference.GetList<ClassHeroRef>())
        {
            // Each row sits in a list item container, sized to the row once it is parented.
            var container         = new GameObject("Container");
            var listItemContainer = container.AddComponent<UIListItemContainer>();
            HeroStartItemSmall heroItem = AssetBundlesUtils.LoadAndInstantiateUIPrefab<HeroStartItemSmall>(container.transform);
            listItemContainer.ScanChildren();
            heroesList.AddItem(listItemContainer);

            heroItem.Initialize(_app, heroesList);
            heroItem.OnItemPressed  += OnHeroItemPressed;
            heroItem.OnBuyPressed   += OnHeroItemBuy;
            heroItem.OnExtraPressed += OnHeroItemExtra;

            Hero hero = _app.coreCtx.GetHeroById(classRef.id);
            heroItem.selected = hero != null && hero.slot < 0;
            heroItem.SetContent(classRef, hero);
            _heroItems.Add(heroItem);
        }
        heroesList.UpdateCamera();

        UpdateParty();
    }

    /// <summary>
    /// Fills the party slots from the party. The mission's hero the player does not own yet is
    /// shown in the first free slot: as required (with the buy button) or as a preview.
    /// </summary>
    private void UpdateParty()
    {
        Dictionary<int, Hero> party = _app.coreCtx.GetHeroesInPartySlotDictionary();

        string missionHeroId = string.IsNullOrEmpty(_multiHeroId) ? _multiPackId : _multiHeroId;
        bool showMissionHero = !string.IsNullOrEmpty(missionHeroId) && !_app.coreCtx.IsThereHeroById(missionHeroId);

        for (int i = 0; i < PARTY_SIZE; i++)
        {
            HeroStartItem partyItem = _partyItems[i];
            Hero hero;
            if (party.TryGetValue(-i - 1, out hero))
            {
                partyItem.SetContent(hero.GetReference(), hero, hero.refId == _multiHeroId, false);
            }
            else if (showMissionHero)
            {
                partyItem.SetContent(Reference.Find<ClassHeroRef>(missionHeroId), null, missionHeroId == _multiHeroId, missionHeroId != _multiHeroId);
                showMissionHero = false;
            }
            else
            {
                partyItem.SetContent(null, null, false, false);
            }
            partyItem.selected = i == _selectedPartyIndex;
        }
    }

    /// <summary>
    /// Marks the rows of the heroes in the party.
    /// </summary>
    private void UpdateHeroesList()
    {
        foreach (HeroStartItemSmall heroItem in _heroItems)
        {
            Hero hero = _app.coreCtx.GetHeroById(heroItem.GetClassRef().id);
            heroItem.selected = hero != null && hero.slot < 0;
            heroItem.UpdateOverlay();
        }
    }

    /// <summary>
    /// Chooses the slot for a change, or lets it go when it was chosen; the slot of the required
    /// hero is kept.
    /// </summary>
    private void OnPartyItemPressed(HeroStartItem partyItem)
    {
        int index = _partyItems.IndexOf(partyItem);
        Hero hero;
        if (_app.coreCtx.GetHeroesInPartySlotDictionary().TryGetValue(-index - 1, out hero) && hero.refId == _multiHeroId)
        {
            partyItem.Flash();
            return;
        }

        _selectedPartyIndex = (index == _selectedPartyIndex) ? -1 : index;
        UpdateParty();
    }

    /// <summary>
    /// Puts the owned hero of the row in the chosen party slot; the hero who held it takes the
    /// newcomer's place in the reserve. Without a chosen slot, or for a hero not owned or
    /// already in the party, the row only flashes.
    /// </summary>
    private void OnHeroItemPressed(HeroStartItemSmall heroItem)
    {
        Hero hero = _app.coreCtx.GetHeroById(heroItem.GetClassRef().id);
        if (_selectedPartyIndex < 0 || hero == null || hero.slot < 0)
        {
            heroItem.Flash();
            return;
        }

        int partySlot = -_selectedPartyIndex - 1;
        Hero partyHero;
        if (_app.coreCtx.GetHeroesInPartySlotDictionary().TryGetValue(partySlot, out partyHero))
        {
            partyHero.slot = hero.slot;
        }
        hero.slot = partySlot;
        _app.saveFlags.Set(SaveManager.SaveType.Core);

        _selectedPartyIndex = -1;
        UpdateParty();
        UpdateHeroesList();
    }

    private void OnPartyItemBuy(HeroStartItem partyItem)
    {
        Close(Result.BuyHero, partyItem.GetClassRef().id);
    }

    private void OnHeroItemBuy(HeroStartItemSmall heroItem)
    {
        Close(Result.BuyHero, heroItem.GetClassRef().id);
    }

    /// <summary>
    /// The row's extra button follows its state: a finished training, points to spend, or a
    /// training to start.
    /// </summary>
    private void OnHeroItemExtra(HeroStartItemSmall heroItem)
    {
        string heroId = heroItem.GetClassRef().id;
        if (heroItem.IsTraining())
        {
            Close(Result.FinishTraining, heroId);
        }
        else if (heroItem.SpendPoints())
        {
            Close(Result.SpendPoints, heroId);
        }
        else if (heroItem.NeedTraining())
        {
            Close(Result.TrainHero, heroId);
        }
    }

    private void OnStartButtonPressed()
    {
        Close(Result.StartMission, null);
    }

    private void OnBackButtonPressed()
    {
        Close(Result.Back, null);
    }

    private void OnCloseButtonPressed()
    {
        Close(Result.Close, null);
    }

    /// <summary>
    /// Closing in any other way (the back key) reports Close, so the map gets its input back.
    /// </summary>
    public override void CloseDialog()
    {
        Close(Result.Close, null);
    }

    /// <summary>
    /// The handler runs after the dialog is closed, as it may open another dialog or switch the
    /// screen.
    /// </summary>
    private void Close(Result result, string heroId)
    {
        _app.startBattleShown = false;

        CloseDialogImpl();

        LangUtils.InvokeEvent(_resultHandler, result, new ResultParams() { heroId = heroId, battleTransitionInfo = _transitionInfo });
    }
}
