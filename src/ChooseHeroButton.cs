using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Heroes button of the shared screen background: the current hero and a list of the party's
/// heroes that rolls out to pick another one (HeroSelected tells the pick). Each hero's element
/// counts the new items the hero can wear.
/// </summary>
public class ChooseHeroButton : MonoBehaviour
{
    /// <summary>
    /// One hero of the list, with the count of new items for the hero; a tap on it picks the hero.
    /// </summary>
    public class HeroElement : MonoBehaviour
    {
        public SpriteText counterText;
        public GameObject counterBadge;
        public HeroPortraitStd portrait;
        public ButtonProcessor button;
        /// <summary>
        /// The hero's damage, defence and health with the gear he wears.
        /// </summary>
        public StatsBoard stats;

        public event Action<HeroElement> OnPressed;

        private int _counter;

        public Hero hero { get; private set; }

        public void SetHero(Hero hero)
        {
            this.hero = hero;
            portrait.SetContent(hero.GetReference());
            portrait.selected = false;
            ResetCounter();
        }

        public void ResetCounter()
        {
            _counter = 0;
            ShowCounter();
        }

        public void IncreaseCounter()
        {
            _counter++;
            ShowCounter();
        }

        private void ShowCounter()
        {
            UnityUtils.SetVisible(counterBadge, _counter > 0);
            if (counterText != null)
            {
                counterText.Text = _counter.ToString();
            }
        }

        private void Awake()
        {
            button.OnButtonPressed += Handle_ButtonPressed;
        }

        private void Handle_ButtonPressed()
        {
            LangUtils.InvokeEvent(OnPressed, this);
        }

        private void OnDestroy()
        {
            OnPressed = null;
        }
    }

    public event Action<Hero> HeroSelected;

    /// <summary>
    /// Portrait of the selected hero on the button itself.
    /// </summary>
    public HeroPortraitStd portrait;

    /// <summary>
    /// Row of the heroes' elements; it is shown while the list is rolled out.
    /// </summary>
    public UISpritesAlligner heroesList;

    private App _app;
    private ButtonProcessor _button;
    private Hero _selectedHero;
    private bool _showHeroesList;
    private List<HeroElement> _elements = new List<HeroElement>();

    /// <summary>
    /// The hero the button shows; its element in the list is marked as selected.
    /// </summary>
    public Hero selectedHero
    {
        get { return _selectedHero; }
        set
        {
            _selectedHero = value;
            portrait.SetContent(value == null ? null : value.GetReference());
            foreach (HeroElement element in _elements)
            {
                element.portrait.selected = element.hero == value;
            }
        }
    }

    /// <summary>
    /// Rolls the list of heroes out (true) or in (false).
    /// </summary>
    public bool showHeroesList
    {
        get { return _showHeroesList; }
        set
        {
            _showHeroesList = value;
            // Only the list's own object is switched, so its elements keep their counters' state.
            heroesList.gameObject.active = value;
        }
    }

    /// <summary>
    /// A tap on the button rolls the list out or in.
    /// </summary>
    public void Init(App app, ShopConfig shopConfig)
    {
        _app = app;
        _button = GetComponent<ButtonProcessor>();
        _button.OnButtonPressed += Handle_ButtonPressed;
    }

    /// <summary>
    /// Builds the list again with one element for each hero the player has.
    /// </summary>
    public void RefreshHeroesList()
    {
        heroesList.Reset();
        _elements.Clear();
        foreach (Hero hero in _app.coreCtx.heroes)
        {
            GameObject elementGO = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "ChooseHeroElement");
            HeroElement element = elementGO.GetComponent<HeroElement>();
            element.SetHero(hero);
            element.OnPressed += Handle_ElementPressed;
            heroesList.AddObject(elementGO);
            _elements.Add(element);
        }
        selectedHero = _selectedHero;
        UpdateHeroesStats();
    }

    /// <summary>
    /// Shows the heroes' stats again after their gear changed.
    /// </summary>
    public void UpdateHeroesStats()
    {
        foreach (HeroElement element in _elements)
        {
            element.stats.SetHero(element.hero, _app.coreCtx);
        }
    }

    /// <summary>
    /// The element of the hero in the list; null for a hero the list doesn't hold.
    /// </summary>
    public HeroElement GetHeroElement(Hero hero)
    {
        return _elements.Find(element => element.hero == hero);
    }

    public void Shutdown()
    {
        _button.OnButtonPressed -= Handle_ButtonPressed;
        HeroSelected = null;
        _elements.Clear();
    }

    /// <summary>
    /// Stops the heroes in the list from being picked.
    /// </summary>
    public void DisableAllItemsSelector()
    {
        foreach (HeroElement element in _elements)
        {
            element.button.buttonEnebled = false;
        }
    }

    public void EnableAllItemsSelector()
    {
        foreach (HeroElement element in _elements)
        {
            element.button.buttonEnebled = true;
        }
    }

    private void Handle_ButtonPressed()
    {
        showHeroesList = !showHeroesList;
    }

    /// <summary>
    /// Picking a hero rolls the list in.
    /// </summary>
    private void Handle_ElementPressed(HeroElement element)
    {
        showHeroesList = false;
        LangUtils.InvokeEvent(HeroSelected, element.hero);
    }
}
