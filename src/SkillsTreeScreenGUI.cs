/*
 * Runs the skills tree panel for one hero. SetCurrentHero builds a fresh SkillsTreeCalculator over
 * the hero, gives it to the SkillsTreeViewer, sets up the 3D hero preview, then redraws the skill
 * description and the hero area. Clicks from the viewer set currentSkill and redraw its
 * description. The upgrade and reset buttons change the hero through the calculator, flag a core
 * save, log analytics and redraw the panel. Every handler shares calc and currentSkill, so
 * SetCurrentHero has to run before any of them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Zenmetor.Localization;

public class SkillsTreeScreenGUI : MonoBehaviour
{
    // prefab links
    public Transform heroPortraitAnchor;    
    public List<Transform> abilityButtonsAnchors;
    
    public SpriteText levelValue;
    public UIProgressBar levelProgress;
    
    public SpriteText heroName;
    
    public SkillsTreeViewer skillTree;
   
    public ButtonProcessor resetButton;
    public SpriteText resetCost;
    public GameObject resetCurrencyHC;
    public GameObject resetCurrencySC;
    public GameObject spendPointsOverlay;
    public SpriteText avialablePoints;
    
    public SpriteText skillDescription;
    public SpriteText skillCaption;
    public TextScale skillCaptionScale;
    public SpriteText skillState;
    public TextScale skillStateScale;
    
    public GameObject upgradePlate;
    public SpriteText upgradeCaption;
    public SpriteText upgradeDescription;
    public TextScale upgradeDescriptionScale;
    public ButtonProcessor upgradeButton;
    
    public GameObject overridePlate;
    public SpriteText overrideCaption;
    public SpriteText overrideDescription;
    
    // cheat buttons
    public ButtonProcessor cheatLevelUpButton;
    public ButtonProcessor cheatLevelDownButton;
    public ButtonProcessor cheatAddExtraPoints;
    
    public SimpleSprite hero3DImageBounds;
    private Hero3DView hero3DView = null;

    
    // logic links
    private Hero hero;
    private ClassHeroRef heroRef;
    private TreeSkillInfo currentSkill;
    private SkillsTreeCalculator calc;
    private UIContext _uiCtx;
    
    /// <summary>
    /// The handlers are wired once here. SetCurrentHero later replaces calc, and the handlers reach
    /// the new instance through the field.
    /// </summary>
    public void Awake()
    {
        _uiCtx = App.Instance().uiCtx;
        skillTree.OnSkillClicked += this.Handle_SkillClicked;
        upgradeButton.OnButtonPressed += this.Handle_UpgradeAttempt;
        resetButton.OnButtonPressed += this.Handle_ResetAttempt;
    }

    public void ShowGUI(CoreContext core)
    {
        if (hero3DView != null)
            hero3DView.HandleUnfreeze(core);
    }
    
    public void HideGUI()
    {
    }

    public void SetCurrentHero(Hero hero)
    {
        this.hero = hero;

        this.calc = new SkillsTreeCalculator(hero);
        // BuildTree ends by selecting the default skill, which raises OnSkillClicked and sets
        // currentSkill. That way UpdateSkillsArea below has a skill to describe. calc is assigned
        // just before this, because that click already calls into it.
        this.skillTree.BuildTree(this.calc);
        
        this.heroRef = Reference.Get<ClassHeroRef>(hero.refId);
        
        UpdateAvailableSkillPointsInBottomTab();

        heroName.Text = heroRef.name;

        // The 3D view prefab is created only on the first call. Later heroes reuse it and only
        // replace its content.
        if(hero3DView == null)
        {
            GameObject obj = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "Hero3DView");
            hero3DView = obj.GetComponent<Hero3DView>();
            hero3DView.transform.parent = hero3DImageBounds.transform;
        }

        // A hero whose refId is not among the player's heroes is shown through the first
        // HeroPackRef that references it, with hero left null in the profile. First throws if no
        // pack references that hero.
        bool useTempHero = !_uiCtx.app.coreCtx.IsThereHeroById(hero.refId);
                
        
        hero3DView.SetContent(_uiCtx.app, new Hero3DView.Profile()
                    {
                        screenRect = hero3DImageBounds,
                        hero = useTempHero ? null:hero,
                        heroPack = useTempHero ? Reference.GetList<HeroPackRef>().First(packRef => packRef.heroRef == hero.refId) : null,
                        cameraIndex = 1,
                        useFingerRotation = true,
                        layerMask = LayerMask.NameToLayer("Hero3DView")
                    }
                );

        

        hero3DImageBounds.gameObject.active = false;
        
        UpdateSkillsArea();
        UpdateHeroArea();
    }
    
    public void UpdateAvailableSkillPointsInBottomTab()
    {
        // This is the player-wide unspent total taken from the player object, not this
        // calculator's per-hero count.
        int totalPoints = _uiCtx.app.coreCtx.player.GetTotalUnspentSkillPoints(_uiCtx.app.coreCtx);
        _uiCtx.sharedBackground.SetScreenButtonValue("Skills", totalPoints);
    }
    
    private void ShowSpawnedPrefabs()
    {
        
    }
    
    private void HideSpawnedPrefans()
    {
    }
    
    private void ApplyDescriptionForSpecifiedSkill(TreeSkillInfo skill)
    {
        skillCaption.Text = String.Format("{0} ({1}/{2})", skill.name, skill.curPoints, skill.maxPoints);
        skillCaptionScale.Scale();
        
        skillDescription.Text =  calc.GetSkillDescription(skill);

        // если мы не можем даже увидеть этот скилл, то нет смысла что-либо заполнять
        bool skillIsNotAvailbileToView = !this.calc.IsSkillAvailableInView(skill);
        // A visible skill with zero points is visible only because IsSkillAvailableToNextUpgrade
        // held, so it can take its first point now.
        bool unlockedAndNotUpgradable = (!skillIsNotAvailbileToView && skill.curPoints == 0);
        bool maxUpgraded = (skill.curPoints == skill.maxPoints);
        // This needs at least one point already spent and the skill below its maximum. The
        // zero-point case is handled by the branch above.
        bool nextUpgradeIsAvailable = (this.calc.IsSkillAvailableToNextUpgrade(skill) && skill.curPoints > 0 && !(maxUpgraded));
        bool nowhereToUpgrade = (!this.calc.IsAnyUpgradesAvailable(this._uiCtx.app.coreCtx));
        
        // The branches are tried in order and only the first match runs. A skill that has points,
        // is below its maximum and cannot be upgraded matches none of them, so both plates stay as
        // the previously shown skill left them.
        if (skillIsNotAvailbileToView) 
        {
            this.upgradePlate.SetActiveRecursively(false);
            this.overridePlate.SetActiveRecursively(true);
            
            this.overrideCaption.Text = Strings.GetString("LOCKED"); 
            
            int reqTotalPoints, reqPredcessorPoints;
            // Each out value is zero when that requirement is already met, and only the nonzero
            // ones get a line. For example, pointsRequired 5 with 3 points spent and a predecessor
            // that is not full gives both lines. For row 0 only the total-points line can appear.
            this.calc.EstimateUnlockRequirements(skill, out reqTotalPoints, out reqPredcessorPoints);
            string estimate = string.Empty;
            if(reqTotalPoints != 0)
            {
                // The format keys carry inline color markup around the placeholders, so the
                // localized entries have to keep {0} and {1} for string.Format to fill.
                estimate += string.Format(Strings.GetString("Total points spent required: RGBA(0,1,1,1){0}[#]\n"), reqTotalPoints);
            }
            if (reqPredcessorPoints != 0)
            {
                // GetSkillPredcessor is non-null here, because reqPredcessorPoints is nonzero only
                // when a predecessor was found.
                estimate += string.Format(Strings.GetString("Points in RGBA(1,1,0,1){0}[#] required: RGBA(0,1,1,1){1}[#]"), this.calc.GetSkillPredcessor(skill).name, reqPredcessorPoints);
            }
            this.overrideDescription.Text = estimate;
            
        }
        else if(unlockedAndNotUpgradable)
        {
            this.upgradePlate.SetActiveRecursively(true);
            this.upgradeCaption.Text = Strings.GetString("Unlocked"); 
            this.upgradeDescription.Text = Strings.GetString("Upgrade skill to get it available.");
            this.upgradeDescriptionScale.Scale();
            this.overridePlate.SetActiveRecursively(false);
        }
        else if(maxUpgraded)
        {
            this.upgradePlate.SetActiveRecursively(false);
            this.overridePlate.SetActiveRecursively(true);

            this.overrideCaption.Text = Strings.GetString("MAX RANK"); 
            this.overrideDescription.Text = Strings.GetString("You cannot upgrade this skill anymore.");
                    
        }
        else if(nextUpgradeIsAvailable)
        {
            this.upgradePlate.SetActiveRecursively(true);
            this.upgradeCaption.Text = Strings.GetString("Next Rank"); 
            this.upgradeDescription.Text = calc.GetSkillUpgradeDescription(skill);
            this.upgradeDescriptionScale.Scale();
            this.overridePlate.SetActiveRecursively(false);
        }
        
        //  если наверх прожать нельзя
        if(nowhereToUpgrade)
        {
            // The button is disabled only when the hero has no free points or every skill is at
            // its maximum. Otherwise it stays enabled for whichever skill is selected.
            this.upgradeButton.SetDisabled();
        }
        else
        {
            this.upgradeButton.SetEnabled();
        }
        
        //  стейт скилла
        if(skill.row == 0)
        {
            this.skillState.Text = Strings.GetString("PASSIVE"); 
        }
        else
        {
            // Row 0 holds the passives. In other rows, the leftmost skill has no predecessor and
            // is labeled as an ability, and the skills after it as upgrades.
            this.skillState.Text = (this.calc.GetSkillPredcessor(skill) == null) ? Strings.GetString("ABILITY")  : Strings.GetString("UPGRADE"); 
        }
        
        skillStateScale.Scale();
    }
    
    #region event handling
    
    private void Handle_SkillClicked(TreeSkillInfo skill)
    {
        this.currentSkill = skill;
        this.ApplyDescriptionForSpecifiedSkill(skill);
    }
    
    
    /// <summary>
    /// Этот метод проверяет, нужно ли проставлять ачивки за сникальные скиллы
    /// Должен вызываться после прокачки скилла
    /// </summary>
    /// <param name="learntAbility"></param>
    private void CheckAchievements(AbilityHeroRef learntAbility) 
    {
        // This runs after UpgradeSkill, so it reports only when that upgrade brought the skill to
        // maxPoints. Slot 0 reports a passive. Other slots report an active with a percentage from
        // the column: col 2 gives 100 * 3 / 6 = 50.
        if (this.currentSkill.curPoints == this.currentSkill.maxPoints)
        {
            if (learntAbility.slot == 0)
                _uiCtx.app.socialHandler.ReportMaxUpgradePassive(false);
            else if (learntAbility.slot != 0)
                _uiCtx.app.socialHandler.ReportMaxUpgradeActive((100 * (this.currentSkill.col + 1)) / SkillsTreeCalculator.MAX_COLS, false);
        }
    }

    private void Handle_UpgradeAttempt()
    {        
        // UpgradeSkill adds a point to the skill and to spentSkillPoints, then recomputes
        // abilities_v2. Whether an upgrade may happen at all rests on the button state set in
        // ApplyDescriptionForSpecifiedSkill.
        this.calc.UpgradeSkill(this.currentSkill);
        _uiCtx.app.saveFlags.Set(SaveManager.SaveType.Core);
        
        // GetCurrentAbility reads the rank after the increment, so this is the ability of the rank
        // just learned.
        AbilityHeroRef learntAbility = this.currentSkill.GetCurrentAbility();
        GameAnalytics.Log_HERO_SKILL_LEARNED(hero, learntAbility, this.currentSkill.curPoints);
        
        this.CheckAchievements(learntAbility);
        
        this.UpdateSkillsArea();
        this.UpdateHeroArea();
        this.UpdateAvailableSkillPointsInBottomTab();

        SoundManager.PlaySound("SkillUp");
    }
    
    private void Handle_ResetAttempt()
    {
        int price = calc.GetResetPrice(_uiCtx.app);
        GameAnalytics.Log_HERO_SKILL_RESET_TAP(this.hero, price);
        
        
        // The charge and the reset happen only in the OK callback, and only when CanBuyDialog
        // succeeds for the price. Cancel does nothing.
        StandardDialog.OkCancelDialog(
            _uiCtx.app,
            Strings.GetString("Skills Reset"), 
            String.Format(Strings.GetString("IDS_RESET_SKILLS_ANDROID"), price), 
            () => {
                if(StandardDialog.CanBuyDialog(_uiCtx.app, true, price, "Skills Reset"))
                {
                    // Reset sets every skill to zero, gives the default skill one point and sets
                    // spentSkillPoints to 1.
                    this.calc.Reset();
                    _uiCtx.app.saveFlags.Set(SaveManager.SaveType.Core);
                    
                    GameAnalytics.Log_HERO_SKILL_RESET_SUCCESS(this.hero, price);

                    this.UpdateSkillsArea();
                    // Selecting the default skill goes through the click event, which replaces
                    // currentSkill and redraws its description after the reset.
                    this.skillTree.SelectSkill(this.calc.GetDefaultSkill());
                    this.UpdateHeroArea();
                    this.UpdateAvailableSkillPointsInBottomTab();
                }
                    
            }, () => {// no
                    
            }
        );

        
    }

   
    #endregion
    
    private void UpdateHeroArea()
    {
        levelValue.Text = this.hero.level.ToString();
        
        if(this.hero.GetNextLvlXP() != 0)
        {
            // The bar is deltaXp divided by next-level XP: 150 of 600 gives 0.25. A next-level XP
            // of zero shows an empty bar instead of dividing by zero.
            levelProgress.Value = (float)(int)this.hero.deltaXp / (float)this.hero.GetNextLvlXP();
        }
        else
        {
            levelProgress.Value = 0;
        }

        resetCost.Text = calc.GetResetPrice(_uiCtx.app).ToString();
        
        // The reset price is always shown with the hard-currency icon.
        resetCurrencyHC.active = true;
        resetCurrencySC.active = false;
        
        // ResetAvailable is false only when the total spent points are exactly 1, which is the
        // state that Reset leaves behind.
        if(calc.ResetAvailable()){
            resetButton.SetEnabled();
        }else{
            resetButton.SetDisabled();
        }
        
        // The overlay shows only while this hero's calculator reports free points.
        spendPointsOverlay.SetActiveRecursively((calc.GetCurAvailablePoints(_uiCtx.app.coreCtx) > 0));
        
        avialablePoints.Text = calc.GetCurAvailablePoints(_uiCtx.app.coreCtx).ToString();

        this.UpdateAvailableSkillPointsInBottomTab();    
    }

    private void UpdateSkillsArea()
    {
        this.skillTree.UpdateContent();
        // currentSkill has to be set before this. It comes from the viewer's selection made in
        // BuildTree or by a click.
        this.ApplyDescriptionForSpecifiedSkill(currentSkill);
        
        avialablePoints.Text = calc.GetCurAvailablePoints(_uiCtx.app.coreCtx).ToString();
    }
}
