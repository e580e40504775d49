using UnityEngine;
using Zenmetor.Localization;

/// <summary>
/// party level up dialog
/// </summary>
public class PartyLevelUpDialog : AbstractClosableButtonsDialog
{
    /// <summary>
    /// title label
    /// </summary>
    public SpriteText TitleLabel;
    public TextScale titleScale;
    /// <summary>
    /// message label
    /// </summary>
    public SpriteText MessageLabel;

    // ------- animation part ---    
    public UIAnimationCurves CurvesBackgroundIn = null;
    public UIAnimationCurves CurvesContentIn = null;

    public Transform gemsIconPlaceholder;
    private int _reward = 0;
    private int _level;

    /// <summary>
    /// shows active dialog
    /// </summary>
    /// <param name="app">app</param>
   public static void ShowDialog(App app)
    {
        // Shows the dialog only after at least one full step of levelUpHeroStatesEachLevel party
        // levels since the last rewarded level; otherwise nothing is shown.
        int currLevel = app.coreCtx.partyLevel;
        int levelUpLevel = app.conf.player.levelUpHeroStatesEachLevel;
        int lastRewardedLevel = (int)app.coreCtx.player.lastRewardedPartyLevel;

        if (currLevel - lastRewardedLevel >= levelUpLevel)
        {
            PartyLevelUpDialog comp = ShowDialog(app, "PartyLevelUpDialog") as PartyLevelUpDialog;
            comp.Initialize();
        }
    }

    protected override string GetPrefabName()
    {
        return "PartyLevelUpDialog";
    }

    private void Initialize()
    {
        int currLevel = _app.coreCtx.partyLevel;
        int levelUpLevel = _app.conf.player.levelUpHeroStatesEachLevel;
        int lastRewardedLevel = (int)_app.coreCtx.player.lastRewardedPartyLevel;
        
        // Rounds the current level down to a multiple of the step, e.g. level 23 with step 5 gives
        // 20. This becomes the new last rewarded level.
        _level = (currLevel / levelUpLevel) * levelUpLevel;

        // One reward per whole step crossed, e.g. last rewarded 10, current 23, step 5: (23-10)/5
        // = 2 steps, times the per-step gem amount.
        _reward = (currLevel - lastRewardedLevel) / levelUpLevel;
        _reward *= _app.conf.player.hardRewardLevelUpHeroStates;
        
        
        ReferenceView.CreateMoney(true, _reward, gemsIconPlaceholder);

        MessageLabel.Text = Strings.GetString("IDS_PARTY_LEVEL_UP_DIALOG_MESSAGE");
        TitleLabel.Text = string.Format(Strings.GetString("IDS_PARTY_LEVEL_UP_DIALOG_TITLE"), _level);
        titleScale.Scale();
        StartAnimationIn();
    }

    private void Update()
    {
       
        // Back key closes the dialog, granting the reward, except during the tutorial.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (!_app.coreCtx.isTutorial)
            {
                _app.popUpShown = false;
                CloseDialog();
            }
        }
    }

    /// <summary>
    /// grant the reward and close dialog
    /// </summary>
    public override void CloseDialog()
    {
        // Closing is what grants the reward: lastRewardedPartyLevel is advanced before the
        // currency is added, so a second close does not grant it again, since the cached
        // reward is cleared once granted.
        _app.saveFlags.Set(SaveManager.SaveType.Core);
        _app.coreCtx.player.lastRewardedPartyLevel = _level;
        if (_reward > 0)
        {
            GWalletHelper.AddCurrency(
                _reward,
                "CREDIT_IN_GAME_AWARD",
                "Level " + _level + " Reward");
            GameAnalytics.Log_CURRENCY_FAUCET(
                GameAnalytics.FAUCET.PartyLevelUp,
                "hard", 
                _reward, _app.coreCtx.partyLevel.ToString());
            _reward = 0;
        }

        // The dialog is only removed after the out-animation finishes.
        StartAnimationOut();
    }

   

    /// <summary>
    /// animation in started
    /// </summary>
    private void StartAnimationIn()
    {
        UIActionUtils.StartDialogAnimationIn(CurvesBackgroundIn, CurvesContentIn, () => 
        {
            _app.soundManager.PlaySoundByID("PartyLevelUp");
        });
    }

    /// <summary>
    /// animation out, then close dialog
    /// </summary>
    private void StartAnimationOut()
    {
        UIActionUtils.StartDialogAnimationOut(CurvesBackgroundIn, CurvesContentIn, () => 
        {
            CloseDialogImpl();
        });
    }
}
