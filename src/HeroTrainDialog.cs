/*
 * Offers to train a hero to the next level. The price and duration come from
 * Reference.cache.heroLevelRefs, indexed by the hero's current level. The dialog shows either a
 * priced or a free label, the duration, and a 3D hero view playing "idle1" advanced by real time.
 * Cancel, or Escape outside the tutorial, closes the dialog and raises OnCancelButtonTap. Train
 * reads the level data again and, after CanBuyDialog accepts the soft price, closes, marks core
 * save data, and raises OnTrainButtonTap with that price.
 */
using System;
using UnityEngine;
using Zenmetor.Localization;
using CampaignObjects.Valterix;

public class HeroTrainDialog : AbstractDialog {
    public SpriteText trainPriceLabel;
    public SpriteText trainTimer;
    public SpriteText heroClassText;
    public UIButton cancelButton;
    public UIButton trainButton;

    public SpriteText trainWithPriceLabel;
    public SpriteText trainForFreeLabel;

    public SimpleSprite hero3DViewBounds;

    private Hero _hero;

    private Hero3DView _hero3DView;

    private Animation _heroAnimation;

    float _time;

    public event System.Action OnCancelButtonTap;
    /// <summary>
    /// Receives the soft price that was accepted for training.
    /// </summary>
    public event System.Action<int> OnTrainButtonTap;

    #region Show dialog
	
    public static HeroTrainDialog ShowDialog (App app, Hero hero) {
        HeroTrainDialog dialog = AbstractDialog.ShowDialog (app, "HeroTrainDialog") as HeroTrainDialog;
        dialog.Initialize (hero);

        return dialog;
    }

    #endregion

    protected override string GetPrefabName () {
        return "HeroTrainDialog";
    }

    private void Initialize (Hero hero) {
        this._hero = hero;
        this.heroClassText.Text = hero.GetReference ().name;

        // The level entry is fetched here for display and fetched again when Train is pressed.
        ProgressLevelRef nextLevel = GetNextLevel (hero);

        // Any price of zero or less counts as free, which shows the "Train FREE" label in place of
        // the priced one.
        bool priceIsZero = nextLevel.softPrice <= 0;
        this.trainPriceLabel.Text = nextLevel.softPrice.ToString ();
        this.trainWithPriceLabel.Text = Strings.GetString ("Train");
        UnityUtils.SetVisible (this.trainWithPriceLabel.gameObject , !priceIsZero);
        this.trainForFreeLabel.Text = Strings.GetString ("Train FREE");
        UnityUtils.SetVisible (this.trainForFreeLabel.gameObject , priceIsZero);

        // TimeSpan ticks are 100 ns, so one second is 10,000,000 ticks. For example, timeSec 90
        // gives 900,000,000 ticks, which is 1 minute 30 seconds. The L suffix makes the
        // multiplication run in long arithmetic.
        TimeSpan trainDuration = new TimeSpan (nextLevel.timeSec * 10000000L);
        this.trainTimer.Text = GlobalTimers.GetStringByTimeSpan (trainDuration , GlobalTimers.TimeFormat.DD_HH_MM_SS);

        this.cancelButton.GetComponent<DialogButton>().ButtonPressed += DialogButtonHandler;
        this.trainButton.GetComponent<DialogButton>().ButtonPressed += DialogButtonHandler;

        GameObject heroViewObject = AssetBundlesUtils.LoadAndInstantiatePrefab (App.uiPath + "Hero3DView");
        _hero3DView = heroViewObject.GetComponent<Hero3DView> ();
        _hero3DView.transform.parent = hero3DViewBounds.transform;
        _hero3DView.SetContent (_app,
            new Hero3DView.Profile () {
            screenRect = hero3DViewBounds,
            hero = hero,
            cameraIndex = 1,
            animations = Hero3DView.HeroAnimations.LevelUp,
            useFingerRotation = true,
            layerMask = LayerMask.NameToLayer ("Hero3DView2"),
            cameraDepth = 90f,
            useBackground = false,
            useRenderTexture = true
        });

        _time = Time.realtimeSinceStartup;
        _heroAnimation = _hero3DView.GetHeroObject ().animation;
        _heroAnimation.Stop ();
        AnimationState animation = _heroAnimation ["idle1"];
        animation.enabled = true;
        animation.weight = 1;
        animation.time = 0;
    }

    /// <summary>
    /// Escape goes through the same handler as the Cancel button, so both paths behave identically.
    /// </summary>
    void Update () {
        if (Input.GetKeyUp (KeyCode.Escape) && !_app.coreCtx.isTutorial) {
            DialogButtonHandler ("Cancel");
        }

        float currentTime = Time.realtimeSinceStartup;
        float deltaTime = currentTime - _time;
        _time = currentTime;
        if (deltaTime > 0) {
            foreach (AnimationState state in _heroAnimation) {
                if (!state.enabled) continue;
                state.time += deltaTime;
                break;
            }
        }
    }

    /// <summary>
    /// The entry at index hero.level is used as the next level's data, so a level 2 hero reads
    /// heroLevelRefs[2].
    /// </summary>
    private ProgressLevelRef GetNextLevel (Hero hero) {
        return (Reference.cache.heroLevelRefs [hero.level]);
    }

    private void DialogButtonHandler (string buttonId) {
        if (buttonId == "Cancel") {
            // The dialog closes before the cancel event is raised.
            CloseDialog ();
            LangUtils.InvokeEvent (OnCancelButtonTap);
        } else if (buttonId == "Train") {
            ProgressLevelRef nextLevel = GetNextLevel (this._hero);
            // On a declined purchase, nothing happens and the dialog stays open.
            if (StandardDialog.CanBuyDialog (_app, false, nextLevel.softPrice, "Hero Train")) {
                CloseDialog ();
                _app.saveFlags.Set (SaveManager.SaveType.Core);
                LangUtils.InvokeEvent (OnTrainButtonTap, nextLevel.softPrice);
            }
        }
    }
}
