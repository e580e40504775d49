/*
 * Screen wrapper for the skills tree. It takes the SkillsTreeScreenGUI component from the loaded
 * prefab, passes hero changes on to it, and adjusts the shared background while a hero from a pack
 * is shown. When heroToShow is set, StartUp hides the back button and disables the Inventory and
 * Store screen buttons, and Shutdown turns them back on, so the two calls are meant to come in
 * pairs. Back navigation goes to the map, the Heroes screen or the Packs screen, depending on
 * heroToShow and on the context's backToMap flag.
 */
using UnityEngine;

public class SkillsTreeScreen : UIScreen
{
    public static string heroInfoId = "FROM_HERO_INFO"; 
	public SkillsTreeScreenGUI gui;
    public Hero heroToShow = null; // if exists, then we need to show only this hero and don't show another revivability
    private Hero currentHero;
    
    public SkillsTreeScreen(UIContext context) : base(context)
    {
    }
    
    public override void Init(Transform uiCamera)
    {
        base.Init(uiCamera);
        
        // gui has to be assigned here, because StartUp, Shutdown and SetCurrentHero all use it
        // without a null check.
        this.gui = _screenPrefab.GetComponent<SkillsTreeScreenGUI>();
        
        gui.UpdateAvailableSkillPointsInBottomTab();
    }
    
    public override void StartUp()
    {
        base.StartUp();

        gui.ShowGUI(_context.app.coreCtx);


        if(heroToShow != null)
        {
            _context.sharedBackground.HideButton();
            _context.sharedBackground.GetToScreenButton("Inventory").buttonEnabled = false;
            _context.sharedBackground.GetToScreenButton("Store").buttonEnabled = false;
        }

        if(currentHero == null)
        {
            return;
        }

        // Once the screen has started, the hero chooser's item selector is disabled while this
        // screen is up. Shutdown turns it back on under the same started check.
        if (this.started)
        {
            ChooseHeroButton btn = (ChooseHeroButton)Object.FindObjectOfType(typeof(ChooseHeroButton));
            
            if(btn != null)
            {
                btn.DisableAllItemsSelector();
            }
        }
    }
    
    public override void Shutdown()
    {
        if (this.started)
        {
            ChooseHeroButton btn = (ChooseHeroButton)Object.FindObjectOfType(typeof(ChooseHeroButton));
            
            if(btn != null)
            {
                btn.EnableAllItemsSelector();
            }
        }

        base.Shutdown();
       
        gui.HideGUI();

        if(heroToShow != null)
        {
            _context.sharedBackground.ShowButton();
            _context.sharedBackground.GetToScreenButton("Inventory").buttonEnabled = true;
            _context.sharedBackground.GetToScreenButton("Store").buttonEnabled = true;
        }
    }
    
    protected override string PrefabName()
    {
        return "SkillsTreeScreen";
    }

    public override string Name()
    {
        return "Skills";
    }

    protected override string GetLocalizationName()
    {
        return Zenmetor.Localization.Strings.GetString("Skills");
    }

    public override void OnBackButtonPressed()
    {
        if (heroToShow == null)
        {
            if (_context.backToMap)
            {
                _context.backToMap = false;
                _context.app.SwitchToMapFromUI();
            }

            else
           		_context.SwitchScreenTo("Heroes");

        }
        else
        {
            this._context.SwitchScreenTo("Packs");
            
            // The pack screen is told which hero to select. The second argument is true only when
            // this hero's id equals heroInfoId. heroToShow is cleared afterwards, so later back
            // presses take the Heroes or map route.
            this._context.GetScreen<HeroPackScreen>().SetCurrentHero(heroToShow.refId, heroToShow.id == SkillsTreeScreen.heroInfoId);

            heroToShow = null;
        }
    }

    /// <summary>
    /// Nothing happens until the screen has started. A null hero sets the context's current hero to
    /// the first party member and leaves the GUI alone. When heroToShow is set, that hero is shown
    /// instead, and the passed hero is not stored.
    /// </summary>
    public override void SetCurrentHero(Hero hero)
    {
        if(this.started)
        {
            if (hero == null) 
            {
                _context.currentHero = _context.app.coreCtx.heroesInParty.Get()[0];
            } 
            else if (heroToShow == null) 
            {
                this.currentHero = hero;
                this.gui.SetCurrentHero(currentHero);
            } 
            else 
            {
                this.gui.SetCurrentHero(heroToShow);
            }
        }
    }
}
