/*
 * Shows the pre-battle dialog for either a Mission or a bare BattleInfo: a static ShowDialog
 * builds the prefab and SetContent fills it before the first frame. For a mission, the left panel
 * shows at most one of a cooldown timer, a stars requirement, a hero requirement or preview, or
 * the story image. The right panel either builds one reward plate per difficulty or shows a large
 * image. Choosing a plate stores _selectedDifficulty and _selectedReplay, which
 * OnStartButtonPressed passes to GetEncounterInfo. Update watches Escape and, while _updateTimer
 * is set, redraws the cooldown and refreshes the panels once the cooldown ends. Every outcome goes
 * to _resultHandler.
 */
using System;
using System.Collections.Generic;
using Zenmetor.Localization;
using UnityEngine;

public class DifficultySelectionDialog : AbstractDialog 
{
    public Transform          starPlaceholder;
    
    public SpriteText         speedUpTimerText;
    public UIButton           speedUpButton;
    public GameObject         speedUpPlate;
    
    public SpriteText         starsRequiredText;
    public UIButton           starsRequiredButton;
    public GameObject         starsRequiredPlate;
    
    public SpriteText         heroRequiredClass;
    public SpriteText         heroRequiredText;
    public GameObject         heroRequiredPlate;
    public GameObject         heroRequiredLabels;
    public UIButton			  heroRequiredButton;
    
    public GameObject         plateBackground;
    
    public SpriteText         storyImageLabel; 
    public SimpleSprite       storyImageSmall;
    public GameObject         storyImageSmallPlate;
    
    public SpriteText         missionTitle;
    public UIProgressBar      starsBar;
    public SpriteText         descriptionText;
    public TextScale          descriptionScale;
    
    public SlicedSprite       difficultyColourPlate;
    public SpriteText         difficultyRatingText;
	public SpriteText         difficultyRatingTextShadow;
    
    public GameObject         missionStatusPlate;
    public UISpritesAlligner  rewardsAlligner;
    public GameObject         selectDifficultyPlate;
    public SimpleSprite       storyImageBig;
    
    public UIButton           closeButton; // Keys closes the dialog with escape but button is required even if hidden 
    public UIButton           exitButton;
    public UIButton           startButton;
    public SpriteText         starButtonText;
    public TextScale          startButtonScale;
    
    private HeroPortraitStd             _heroPortrait;
    private Mission                     _mission;
    /// <summary>
    /// Assigned only by the BattleInfo overload of SetContent; _mission stays null then, which
    /// sends OnStartButtonPressed into its battle branch.
    /// </summary>
    private BattleInfo?                 _battle;
    
    private List<RewardPlate>           _rewardPlates = new List<RewardPlate>();
        
    /// <summary>
    /// Gates cooldown polling in Update. Each left-panel refresh clears it and sets it again only
    /// while the mission timer is cooling down, so the BattleInfo path never polls.
    /// </summary>
    private bool                        _updateTimer = true;
    /// <summary>
    /// Last seconds value shown. -1 differs from any non-negative Seconds, so the first cooldown
    /// tick always writes the label.
    /// </summary>
    private int                         _seconds     = -1;
    
    /// <summary>
    /// Set by HandleRewardPlatePressed: true when the chosen difficulty is not above the completed
    /// one.
    /// </summary>
    private bool                        _selectedReplay    = false;
    private RewardPlate                 _selectedRewardPlate;
    private MissionDifficulty           _selectedDifficulty;
    /// <summary>
    /// Both hero ids are filled through out parameters by SetHeroInMission; empty means no hero
    /// requirement or preview.
    /// </summary>
    private string                      _requiredHeroId    = string.Empty;
    private string                      _previewHeroId     = string.Empty;
    
    public UIAnimationCurves hideAnimation;
    
    /// <summary>
    /// Passed to _resultHandler; only StartBattle comes with a BattleInfo, the others with null.
    /// </summary>
    public enum ResultAction
    {
        StartBattle,
        Close,
        BuyHero,
    }
    
    private Action<ResultAction, BattleInfo?> _resultHandler;
    
    /* overriden interface of super-class */
    protected override string GetPrefabName() { return "DifficultySelectionDialog"; }
    
    /// <summary>
    /// Only this overload sets difficultySelectionShown, which Update needs before Escape closes
    /// the dialog and which close and start clear again.
    /// </summary>
    public static DifficultySelectionDialog ShowDialog(App app, Mission mission, Action<ResultAction, BattleInfo?> resultHandler)
    {
        var dlg = ShowDialog(app, "DifficultySelectionDialog") as DifficultySelectionDialog;
        dlg.SetContent(mission, resultHandler);
        app.difficultySelectionShown = true;
        return dlg;
    }
    
    public static DifficultySelectionDialog ShowDialog(App app, BattleInfo battle, Action<ResultAction, BattleInfo?> resultHandler)
    {
        var dlg = ShowDialog(app, "DifficultySelectionDialog") as DifficultySelectionDialog;
        dlg.SetContent(battle, resultHandler);
        return dlg;
    }
    
    
    /// <summary>
    /// Index is the cast difficulty, plus 3 when elite. For example, cast value 1 with elite gives
    /// 4, "Impossible", and any index outside 0..6 returns an empty string.
    /// </summary>
    public static string GetDifficultyName(MissionDifficulty difficulty, bool elite)
    {
        int index = (int)difficulty + (elite ? 3 : 0);
        switch (index)
        {
        case 0:
            return Strings.GetString("Easy");
        case 1:
            return Strings.GetString("Normal");
        case 2:
            return Strings.GetString("Hard");
        case 3:
            return Strings.GetString("Very Hard");
        case 4:
            return Strings.GetString("Impossible");
        case 5:
            return Strings.GetString("Insane");
        case 6:
            return Strings.GetString("Godlike");
        default:
            return string.Empty;
        }
    }
    
    void Start()
    {
        
    }
    
    /// <summary>
    /// Example: 30 stars required and 25 collected returns true, unless the player has already
    /// unlocked the mission manually.
    /// </summary>
    private bool IsStarsRequired(Mission mission)
    {
        var currentStars = _app.coreCtx.missionManager.starsCollected;
        return (mission.starsRequired > currentStars) && !mission.starsUnlockedManually;
    }
    
    
    /// <summary>
    /// Loads the texture under App.uiTexturesPath and resets the UVs so the whole texture is shown.
    /// </summary>
    private void SetTexture(SimpleSprite s, string path)
    {
        s.SetTexture(AssetBundlesUtils.CheckLoadAndInstantiateTexture(App.uiTexturesPath + path));
        s.SetUVs(new Rect(0, 0, 1, 1));
    }
    
    /// <summary>
    /// Called once by each SetContent overload. The close and exit buttons share
    /// OnCloseButtonPressed.
    /// </summary>
    private void SetCommonContent(Action<ResultAction, BattleInfo?> resultHandler)
    {
        _resultHandler         = resultHandler;
        starButtonText.Text    = Strings.GetString("Start");
        
        startButton.GetComponent<ButtonProcessor>().OnButtonPressed        += OnStartButtonPressed;
        speedUpButton.GetComponent<ButtonProcessor>().OnButtonPressed      += OnSpeedUpButtonPressed;
        closeButton.GetComponent<ButtonProcessor>().OnButtonPressed        += OnCloseButtonPressed;
        exitButton.GetComponent<ButtonProcessor>().OnButtonPressed         += OnCloseButtonPressed;
        starsRequiredButton.GetComponent<ButtonProcessor>().OnButtonPressed+= OnStarsUnlockButtonPressed;
        heroRequiredButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnHeroRequiredButtonPressed;
    }
    
    /// <summary>
    /// Hides the status plate and every info plate, then shows only the small mine image. The
    /// caller passes a non-null battle, so .Value is always available.
    /// </summary>
    private void SetLeftContent(BattleInfo? battle)
    {
        ShowMissionStatusPlate(null, false);
        
        UnityUtils.SetVisible(plateBackground, false);
        UnityUtils.SetVisible(storyImageSmallPlate, false);
        UnityUtils.SetVisible(starsRequiredPlate, false);
        UnityUtils.SetVisible(heroRequiredPlate, false);
        UnityUtils.SetVisible(speedUpPlate, false);
        _updateTimer = false;
        
        UnityUtils.SetVisible(storyImageSmallPlate, true);
        SetTexture(storyImageSmall, "Missions/left_mine");
        storyImageLabel.Text = Strings.GetString("Mine Mission");
        
        descriptionText.Text                   = battle.Value.battleRef.description;
        missionTitle.Text                      = battle.Value.battleRef.title;
    }
    
    /// <summary>
    /// Builds no reward plates, so _selectedDifficulty keeps its default and the start button keeps
    /// the "Start" text from SetCommonContent.
    /// </summary>
    private void SetRightContent(BattleInfo? battle)
    {
        UnityUtils.SetVisible(selectDifficultyPlate, false);

        // hiding all visible controls
        UnityUtils.SetVisible(storyImageBig.gameObject, false);
        
        SetTexture(storyImageBig, "Missions/right_mine");
        UnityUtils.SetVisible(storyImageBig.gameObject, true);
    }
    
    /// <summary>
    /// _battle must be assigned for OnStartButtonPressed to report this battle.
    /// </summary>
    private void SetContent(BattleInfo battle, Action<ResultAction, BattleInfo?> resultHandler)
    {
        SetCommonContent(resultHandler);
        _battle = battle;
        
        SetLeftContent(battle);
        SetRightContent(battle);
    }
    
    
    /// <summary>
    /// Difficulty plates appear only for missions that are not city, mine or daily and have more
    /// than 4 battles; other missions get the large reference image.
    /// </summary>
    private void SetRightContent(Mission mission)
    {
        UnityUtils.SetVisible(selectDifficultyPlate, false);

        // hiding all visible controls
        UnityUtils.SetVisible(storyImageBig.gameObject, false);
        
        if ((mission.isCityMission == false) && (mission.isMineMission == false) && (mission.isDaily == false) && (mission.battlesCount > 4))
        {
            UnityUtils.SetVisible(selectDifficultyPlate, true);
            // Creates one plate for each cast difficulty value from Easy up to 3, wiring its tap
            // handler and adding it to the aligner.
            for (var difficulty = MissionDifficulty.Easy; (int)difficulty <= 3; ++difficulty)
            {
                var go = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "Dialogs/RewardPlate");
                
                var rewardPlate = go.GetComponent<RewardPlate>();
                rewardPlate.OnPlatePressed += HandleRewardPlatePressed;
                _rewardPlates.Add(rewardPlate);
                rewardsAlligner.AddSprite(rewardPlate.GetComponent<SpriteRoot>());
                // The second argument says whether the mission's completed difficulty has reached
                // this one.
                var battleRef = mission.Battles(difficulty, (int)mission.completedDifficulty >= ((int)difficulty));
                // A positive hard reward takes priority. For example, hardReward 5 and softReward
                // 100 show 5 as hard currency.
                bool isHardReward = battleRef.hardReward > 0;
                int credit =  isHardReward ? battleRef.hardReward : battleRef.softReward;
                rewardPlate.SetContent(_app.uiCtx, difficulty, mission.completedDifficulty, mission.isElite, battleRef.lootConf, credit, isHardReward);
            }
            
            // Preselects a plate from the mission's star count, clamped to the plates that exist.
            // For example, 7 stars with four plates picks index 3. This reads _mission, so
            // SetContent assigns _mission before this runs.
            int index = mission.stars;
            index = Mathf.Clamp(index, 0, _rewardPlates.Count - 1);
            HandleRewardPlatePressed(_rewardPlates[index]);
        }
        else
        {
            SetTexture(storyImageBig, "Missions/" + mission.reference.rightImage);
            
            UnityUtils.SetVisible(storyImageBig.gameObject, true);
        }
    }
    
    /// <summary>
    /// The portrait is created and filled only on the first call and reused afterwards. The buy
    /// button is hidden, and the labels moved, only when showBuyButton is false; otherwise both
    /// keep their prefab layout.
    /// </summary>
    private void SetHeroPortrait(string heroId, bool showBuyButton, bool preview)
    {
        UnityUtils.SetVisible(plateBackground, true);
        UnityUtils.SetVisible(heroRequiredPlate, true);
        if (preview)
        {
            heroRequiredText.Text = Strings.GetString("IDS_DIFFIC_SELECT_PREVIEW_HERO_LABEL");
        }
        else
        {
            heroRequiredText.Text = Strings.GetString("You need a hero!");
        }

        var heroRef = Reference.Find<ClassHeroRef>(heroId);
        heroRequiredClass.Text = heroRef.name;
        if (_heroPortrait == null)
        {
            /*hero portrait*/
            var go             = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "HeroesPortraits/HeroPortrait");
            go.transform.parent = heroRequiredPlate.transform;
            go.transform.localPosition = new Vector3(-213.5f, 0, -1.5f);

            _heroPortrait = go.GetComponent<HeroPortraitStd>();
            _heroPortrait.SetContent(heroRef);
            _heroPortrait.selected = false;
        }
        
        if (!showBuyButton)
        {
            heroRequiredLabels.transform.localPosition = new Vector3(0, -52, 0);
            UnityUtils.SetVisible(heroRequiredButton.gameObject, false);
        }
    }
    
    private void SetHeroInMission(Mission mission)
    {
        mission.GetHeroInMission(_app.coreCtx, out _requiredHeroId, out _previewHeroId);
    }
    
    /// <summary>
    /// Hides every left plate, then shows one in this priority: cooldown, stars required, required
    /// hero, preview hero, small story image. It runs during setup, after a stars unlock, and from
    /// Update when a cooldown ends.
    /// </summary>
    private void UpdateLeftContent(Mission mission)
    {
        UnityUtils.SetVisible(plateBackground, false);
        UnityUtils.SetVisible(storyImageSmallPlate, false);
        UnityUtils.SetVisible(starsRequiredPlate, false);
        UnityUtils.SetVisible(heroRequiredPlate, false);
        UnityUtils.SetVisible(speedUpPlate, false);
        _updateTimer = false;
        
        // in cooldown...
        TimerState timerState;
        var cooldown = IsCooldown(mission.timerId, out timerState);
        if (cooldown)
        {
            UnityUtils.SetVisible(plateBackground, true);
            UnityUtils.SetVisible(speedUpPlate, true);
            _updateTimer = true;
        } 
        
        // stars required
        else if (IsStarsRequired(mission))
        {
            UnityUtils.SetVisible(plateBackground, true);
            UnityUtils.SetVisible(starsRequiredPlate, true);
            
            var currentStars = _app.coreCtx.missionManager.starsCollected;
            
            var text = Strings.GetString("IDS_STARS_REQUIRED_PLATE_TEXT");
            // The localized format takes the required count as {0} and the current count as {1},
            // for example 30 and 25.
            starsRequiredText.Text = string.Format(text, mission.starsRequired, currentStars);
        }
        // hero required
        else if (!string.IsNullOrEmpty(_requiredHeroId))
        {
            // The buy button is offered only when the player does not own the required hero.
            SetHeroPortrait(_requiredHeroId, !_app.coreCtx.IsThereHeroById(_requiredHeroId), false);
        }
        // hero preview
        else if (!string.IsNullOrEmpty(_previewHeroId))
        {
            SetHeroPortrait(_previewHeroId, false, true);
        }
        else
        {
            UnityUtils.SetVisible(storyImageSmallPlate, true);
        }
    }
    
    /// <summary>
    /// Fills the mission's title, description and difficulty rating. The description and title come
    /// from the Easy battle.
    /// </summary>
    private void SetLeftContent(Mission mission)
    {
        ShowMissionStatusPlate(mission, true);
        
        // Hero missions get the "Heroic Mission" label and skip setting the small image texture.
        if (!string.IsNullOrEmpty(_requiredHeroId) || !string.IsNullOrEmpty(_previewHeroId))
        {
            storyImageLabel.Text = Strings.GetString("Heroic Mission");
            
            ShowMissionStatusPlate(mission, true);
        }
        else
        {
            // The first matching mission kind sets the label. City, mine and daily missions also
            // hide the stars bar.
            if (mission.isStory)
            {
                storyImageLabel.Text = Strings.GetString("Story Mission");
            }
            else if (mission.isElite)
            {
                storyImageLabel.Text = Strings.GetString("Elite Mission");
            }
            else if (mission.isCityMission)
            {
                storyImageLabel.Text = Strings.GetString("City Mission");
                UnityUtils.SetVisible(starsBar.gameObject, false);
            }
            else if (mission.isMineMission)
            {
                storyImageLabel.Text = Strings.GetString("Mine Mission");
                UnityUtils.SetVisible(starsBar.gameObject, false);
            }
            else if (mission.isDaily){
                storyImageLabel.Text = Strings.GetString("Portal Mission");
                UnityUtils.SetVisible(starsBar.gameObject, false);
            }

            SetTexture(storyImageSmall, "Missions/" + mission.reference.leftImage);
        }
        
        var battleRef = mission.Battles(MissionDifficulty.Easy, false);
        descriptionText.Text = battleRef.description;
        descriptionScale.Scale();
        
        int index = (int)mission.relativeDifficulty;
        // The colour plate animation plays only for relative difficulty indexes 0..4; other values
        // leave it unchanged.
        if (index >= 0 && index <= 4)
        {
            difficultyColourPlate.Play(index);
        }
        // The rating is rounded up, so 3.2 shows "4"; the shadow copies the same text.
        difficultyRatingText.Text = Math.Ceiling(mission.difficultyRating).ToString();
		difficultyRatingTextShadow.Text = difficultyRatingText.Text;
        
        missionTitle.Text = battleRef.title;
        
        UpdateLeftContent(mission);
        
        // Called directly so a running cooldown label is filled before the first frame is drawn.
        Update();
    }
    
    
    
    /// <summary>
    /// Order matters: the hero ids must exist before SetLeftContent reads them, and _mission must
    /// be set before SetRightContent preselects a plate.
    /// </summary>
    private void SetContent(Mission mission, Action<ResultAction, BattleInfo?> resultHandler)
    {
        SetHeroInMission(mission);
        
        SetCommonContent(resultHandler);
        
        _mission = mission;
        
        SetLeftContent(mission);
        SetRightContent(mission);
    }
    
    /// <summary>
    /// When shown, moves the description lower and sets the stars bar to a quarter per star, so 3
    /// stars gives 0.75. A mission is required whenever show is true.
    /// </summary>
    private void ShowMissionStatusPlate(Mission mission, bool show)
    {
        UnityUtils.SetVisible(missionStatusPlate, show);
        
        var pos = descriptionText.transform.localPosition;
        if (show)
        {
            pos.y = -213.5f;
            
            var stars = mission.stars;
            starsBar.Value = stars * 0.25f;
        }
        else
        {
            pos.y = -140;
        }
        descriptionText.transform.localPosition = pos;
    }
    
    /// <summary>
    /// An empty timer id means no cooldown and NotPresent. Otherwise it is a cooldown when the
    /// timer is unexpired in the default state, or when it is PresentButUnavailable.
    /// </summary>
    private bool IsCooldown(string timerId, out TimerState state)
    {
        if (string.IsNullOrEmpty(timerId))
        {
            state = TimerState.NotPresent;
            return false;
        }

        var expired = false;
        state = _app.globalTimers.CheckTimer(timerId, out expired);
        return (expired == false && state == default(TimerState)) || state == TimerState.PresentButUnavailable;
    }
    
    
    /// <summary>
    /// Clears the shown flag, closes, then reports Close with no battle.
    /// </summary>
    private void OnCloseButtonPressed()
    {
        _app.difficultySelectionShown = false;
        
        CloseDialog();
        
        LangUtils.InvokeEvent(_resultHandler, ResultAction.Close, null);
    }
    
    /// <summary>
    /// A mission whose stars are still missing opens the unlock dialog instead of starting. The
    /// battle path starts at once with the stored BattleInfo.
    /// </summary>
    private void OnStartButtonPressed()
    {
        if(_mission != null)
        {
            if (IsStarsRequired(_mission))
            {
                OnStarsUnlockButtonPressed();
            }
            else
            {
                _app.difficultySelectionShown = false;
                _app.startBattleShown         = true;
                // The encounter is resolved now from the current selection and captured by the
                // closures below.
                var battle = _mission.GetEncounterInfo(_selectedDifficulty, _selectedReplay);

                var actions = new List<GameAction>();
                // The start button is disabled first so it cannot be tapped again during the hide
                // animation; the handler runs only after the dialog has closed.
                actions.Add(new ActionCall(()=>startButton.GetComponent<ButtonProcessor>().buttonEnebled = false));
                actions.Add(new UIAnimationAction(hideAnimation));
                actions.Add(new ActionCall(() => CloseDialog()));
                actions.Add(new ActionCall(() => LangUtils.InvokeEvent(_resultHandler, ResultAction.StartBattle, battle)));	
                var sequence = new ActionSequence(actions);
                sequence.Start();    
            }
        }else if (_battle != null)
        {
            var actions = new List<GameAction>();
            actions.Add(new UIAnimationAction(hideAnimation));
            actions.Add(new ActionCall(() => CloseDialog()));
            actions.Add(new ActionCall(() => LangUtils.InvokeEvent(_resultHandler, ResultAction.StartBattle, _battle.Value)));
            var sequence = new ActionSequence(actions);
            sequence.Start();
        }
    }
    
    /// <summary>
    /// A successful unlock sets starsUnlockedManually, which makes IsStarsRequired false. The start
    /// button and left panel are then rebuilt. If no plates exist, _selectedRewardPlate is null and
    /// HandleRewardPlatePressed returns early.
    /// </summary>
    private void OnStarsUnlockButtonPressed()
    {
        var currentStars = _app.coreCtx.missionManager.starsCollected;
        var dlg = StarsUnlockDialog.ShowDialog(_app, currentStars, _mission.starsRequired); 
        dlg.OnUnlocked += () =>
        {
            _mission.starsUnlockedManually = true;
            HandleRewardPlatePressed(_selectedRewardPlate);
            UpdateLeftContent(_mission);
        };
    }
    
    /// <summary>
    /// Logs the tap and every speed-up purchase made in the opened dialog. The new timer state is
    /// picked up by Update's polling.
    /// </summary>
    private void OnSpeedUpButtonPressed()
    {
        GameAnalytics.Log_DUNGEON_SPEEDUP_TAP(_mission.id);
        
        var dlg = SpeedUpDialog.Show(_app, _mission.timerId, "mission");
        dlg.OnPerformSpeedUp += (time, price, currency, finished) => { GameAnalytics.Log_DUNGEON_SPEEDUP_BUY(_mission.id, time, price, currency, finished); };
    }
    
    /// <summary>
    /// Acts only when the mission has a required hero. It closes, reports BuyHero, then opens the
    /// Packs screen with that hero selected.
    /// </summary>
    private void OnHeroRequiredButtonPressed()
    {
        if (!string.IsNullOrEmpty(_mission.requiredHeroId_))
        {
            CloseDialog();
            LangUtils.InvokeEvent(_resultHandler, ResultAction.BuyHero, null);

            var context = new UIContextStartUpProfile();
            context.currentClassHeroId = _mission.requiredHeroId_;
            context.screenNameToStart = "Packs";
            _app.SwitchToUIScreenFromMap(context);
        }
    }
    
    /// <summary>
    /// Null arrives when no plates were built. The tapped plate becomes the only selected one and
    /// sets the difficulty the start button uses.
    /// </summary>
    private void HandleRewardPlatePressed(RewardPlate rewardPlate)
    {
        if (rewardPlate == null)
        {
            return;
        }
        
        foreach (var rp in _rewardPlates)
        { 
            rp.selected = false;
        }
        rewardPlate.selected = true;
        _selectedDifficulty = rewardPlate.selfDifficulty;
        _selectedRewardPlate = rewardPlate;

        var diffName = GetDifficultyName(rewardPlate.selfDifficulty, rewardPlate.selfIsElite);
        // Steps above the completed difficulty. With completed 1: selecting 3 gives 2 (locked), 2
        // gives 1 (Start), and 0 or 1 gives Replay.
        var relativeDiff = (int)rewardPlate.selfDifficulty - (int)_mission.completedDifficulty;
        
        int index = (int)_mission.GetRelativeBattleDifficulty((int)_selectedDifficulty);
        // Here the colour plate plays only for indexes 0..3.
        if (index >= 0 && index < 4)
        {
            difficultyColourPlate.Play(index);
        }
        difficultyRatingText.Text = Math.Ceiling(_mission.GetBattleDifficulty((int)_selectedDifficulty)).ToString();
		difficultyRatingTextShadow.Text = difficultyRatingText.Text;
        
        if (relativeDiff > 1)
        {
            starButtonText.Text = Strings.GetString("Locked") + '\n' + diffName;
            startButtonScale.Scale();
            startButton.SetControlState(UIButton.CONTROL_STATE.DISABLED,true);
            startButton.spriteText.SetColor(new Color(0.7f, 0.7f, 0.7f, 1));
        }
        else
        {
            TimerState timerState;
            bool isCooldown = IsCooldown(_mission.timerId, out timerState);
            
            if (isCooldown)
            {
                starButtonText.Text = Strings.GetString("On Cooldown");
                startButtonScale.Scale();
                startButton.SetControlState(UIButton.CONTROL_STATE.DISABLED,true);
                startButton.spriteText.SetColor(new Color(0.7f, 0.7f, 0.7f, 1));
            }
            else
            {
                // The button stays enabled with an "Unlock" label; pressing it goes to the stars
                // unlock dialog, and _selectedReplay is left unchanged.
                if (IsStarsRequired(_mission))
                {
                    starButtonText.Text = Strings.GetString("Unlock");
                    startButtonScale.Scale();
                }
                else if (relativeDiff >= 1)
                {
                    starButtonText.Text = Strings.GetString("Start") + '\n' + diffName;
                    startButtonScale.Scale();
                    _selectedReplay = false;
                }
                else
                {
                    starButtonText.Text = Strings.GetString("Replay") + '\n' + diffName;
                    startButtonScale.Scale();
                    _selectedReplay = true;
                }
                startButton.SetControlState(UIButton.CONTROL_STATE.NORMAL,true);
                startButton.spriteText.SetColor(Color.white);
            }
        }
    }
    
    
    /// <summary>
    /// Escape closes only outside the tutorial while difficultySelectionShown is set.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape) && !_app.coreCtx.isTutorial && _app.difficultySelectionShown)
        {
            OnCloseButtonPressed();
        }
        
        if (_updateTimer)
        {
            TimerState timerState;
            bool isCooldown = IsCooldown(_mission.timerId, out timerState);
            
            if (isCooldown)
            {
                var time = _app.globalTimers.TimeLeft(_mission.timerId);
                // Rewrites the label only when the seconds digit changes, not every frame.
                if (_seconds != time.Seconds)
                {
                    _seconds = time.Seconds;
                    speedUpTimerText.Text = GlobalTimers.GetStringByTimeSpan(time, GlobalTimers.TimeFormat.DD_HH_MM_SS);
                }
            }
            else if (timerState == TimerState.PresentButUnavailable)
            {
                CloseDialog();
            }
            else
            {
                // The cooldown has ended: the button and left panel are refreshed, and
                // UpdateLeftContent clears _updateTimer so this runs once.
                HandleRewardPlatePressed(_selectedRewardPlate);
                UpdateLeftContent(_mission);  
            }
        }
    }
}
