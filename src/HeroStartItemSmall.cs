/*
 * A compact hero slot inside a UIScrollList. SetContent loads the portrait texture from the class
 * name and puts the slot into one of five states: hire (no hero), training, spend points, needs
 * training, or plain. The training state counts down a global timer: Update polls it and switches
 * the slot to a "Training Complete!" layout when the timer is neither present-and-running nor
 * unavailable. The dark overlay follows the training, need-training, spend-points and selected
 * flags through UpdateOverlay. Flash and press tinting change the portrait colour.
 */
using UnityEngine;
using System;
using Zenmetor.Localization;

public class HeroStartItemSmall : MonoBehaviour {
    public GameObject darkOverlay;
    public SpriteText messageText;
    public SpriteText heroLeftLevel;
    public GameObject heroLeftLevelObject;
    public SpriteText heroRightLevel;
    public GameObject heroRightLevelObject;
    public SpriteText timerText;
    public GameObject timerObject;

    public GameObject selection;
    public bool selected {
        get { return _selected; }
        set {
            _selected = value;
            UnityUtils.SetVisible (selection , value);
        }
    }
    public SimpleSprite image;
    public UIButton buyButton;
    public UIButton extraButton;
    public UIButton button;
    public TextScale buyButtonScale;
    public TextScale extraButtonScale;

    public Action<HeroStartItemSmall> OnItemPressed;
    public Action<HeroStartItemSmall> OnBuyPressed;
    public Action<HeroStartItemSmall> OnExtraPressed;

    private App _app;
    private string _timerId;
    private bool _updateTimer;
    private ClassHeroRef _classRef;
    private bool _training;
    private bool _spendPoints;
    private bool _needTraining;
    /// <summary>
    /// The sentinel -2 differs from every TimeSpan.Seconds value (0–59) and from the -1 used for an
    /// unavailable timer, so the first timer poll always writes the text.
    /// </summary>
    private Int32 _seconds = -2;
    private bool _selected = true;

    private TintColorFlash _flash = new TintColorFlash();

    public bool IsTraining () {
        return (_training);
    }

    public bool SpendPoints () {
        return (_spendPoints);
    }

    public bool NeedTraining () {
        return (_needTraining);
    }

    public ClassHeroRef GetClassRef () {
        return (_classRef);
    }

    /// <summary>
    /// Each button is told about the scroll list and must be wired this way before taps are
    /// delivered. The portrait button also reports press state for tinting.
    /// </summary>
    public void Initialize (App app , UIScrollList scrollList) {
        _app = app;
        ButtonProcessor buttonProcessor = this.button.GetComponent<ButtonProcessor> ();
        buttonProcessor.OnPressDetected += OnPortraitPressDetected;
        buttonProcessor.OnButtonPressed += OnPortraitPressed;
        buttonProcessor.SetScrollList (scrollList);
        buttonProcessor = buyButton.GetComponent<ButtonProcessor> ();
        buttonProcessor.OnButtonPressed += OnBuyButtonPressed;
        buttonProcessor.SetScrollList (scrollList);
        buttonProcessor = extraButton.GetComponent<ButtonProcessor> ();
        buttonProcessor.OnButtonPressed += OnExtraButtonPressed;
        buttonProcessor.SetScrollList (scrollList);
    }

    private void OnPortraitPressed () {
        LangUtils.InvokeEvent (OnItemPressed, this);
    }

    private void OnBuyButtonPressed () {
        LangUtils.InvokeEvent (OnBuyPressed, this);
    }

    private void OnExtraButtonPressed () {
        LangUtils.InvokeEvent (OnExtraPressed, this);
    }

    /// <summary>
    /// SetContent calls this. The selected setter does not, so changing selected needs a separate
    /// call to update the overlay.
    /// </summary>
    public void UpdateOverlay(){
        if (_training || _needTraining || _spendPoints || _selected) {
            UnityUtils.SetVisible (darkOverlay , true);
        } else {
            UnityUtils.SetVisible (darkOverlay , false);
        }

    }

    /// <summary>
    /// The portrait's "_TintColor" is switched between ButtonProcessor's highlight and usual
    /// colours as the press starts and ends.
    /// </summary>
    private void OnPortraitPressDetected (bool press) {
        Color colour = ButtonProcessor.usualColour;
        if (press)
            colour = ButtonProcessor.highlightingColour;
        image.renderer.material.SetColor ("_TintColor" , colour);
    }

    /// <summary>
    /// if Hero == null and classRef != null --> hero class is vacant and can be purchased
    /// if Hero == null and classRef == null --> neither class nor hero in this place
    /// </summary>
    /// <param name="classRef"></param>
    /// <param name="hero"></param>
    public void SetContent (ClassHeroRef classRef , Hero hero) {
        //set portrait
        string textureName = classRef == null ? "None" : classRef.texturePortrait;
        // With no class, the path becomes App.uiTexturesPath + "Heroes/NoneStd".
        textureName = App.uiTexturesPath + "Heroes/" + textureName + "Std";
        Texture2D texture = AssetBundlesUtils.CheckLoadAndInstantiateTexture (textureName);
        image.SetTexture (texture);
        image.SetUVs (new Rect (0 , 0 , 1 , 1));

        this._classRef = classRef;
        // All flags are reset so an item that is reused for new content does not keep the state of
        // its previous hero.
        this._updateTimer = false;
        _needTraining = false;
        _spendPoints = false;
        _training = false;

        if (hero == null) {
            buyButton.Text = Strings.GetString ("Hire");
            buyButtonScale.Scale ();
            UnityUtils.SetVisible (extraButton.gameObject , false);
            UnityUtils.SetVisible (buyButton.gameObject , true);

            UnityUtils.SetVisible (this.heroRightLevelObject , false);
            UnityUtils.SetVisible (this.heroLeftLevelObject , false);
            UnityUtils.SetVisible (this.messageText.gameObject , false);
            UnityUtils.SetVisible (this.timerObject , false);
        } else {
            // This is computed before the state chain, which checks training UNDER first, then
            // spend points, then NEED. A hero under training with unspent points therefore shows
            // the training layout, while _spendPoints stays true and still darkens the overlay.
            _spendPoints = new SkillsTreeCalculator (hero).GetCurAvailablePoints (_app.coreCtx) > 0;
            if (hero.training == Hero.TrainingState.UNDER) {
                _training = true;
                _updateTimer = true;
                _timerId = hero.trainingTimerId;
                // The level arrow shows the current level on the left and the next on the right,
                // so a level 3 hero reads 3 → 4.
                this.heroRightLevel.Text = (hero.level + 1).ToString ();
                this.heroLeftLevel.Text = hero.level.ToString ();
                this.messageText.Text = Strings.GetString ("Hero is Training!");
                UnityUtils.SetVisible (this.messageText.gameObject , true);
                UnityUtils.SetVisible (this.timerObject , true);
                UnityUtils.SetVisible (this.heroLeftLevelObject , true);
                UnityUtils.SetVisible (this.heroRightLevelObject , true);
                this.messageText.transform.localPosition = new Vector3 (0f , 9f , -1.5f);
                UnityUtils.SetVisible (extraButton.gameObject , false);
                UnityUtils.SetVisible (buyButton.gameObject , false);
            } else if (_spendPoints) {
                heroRightLevel.Text = hero.level.ToString ();
                UnityUtils.SetVisible (this.heroLeftLevelObject , false);
                UnityUtils.SetVisible (this.timerObject , false);
                this.messageText.Text = Strings.GetString ("Spend Points!");
                UnityUtils.SetVisible (this.messageText.gameObject , true);
                UnityUtils.SetVisible (this.heroRightLevelObject , true);
                // The spend-points state shows only the right level label, which holds the current
                // level.
                this.messageText.transform.localPosition = new Vector3 (0f , -8f , -1.5f);
                extraButton.Text = Strings.GetString ("Spend");
                extraButtonScale.Scale ();
                UnityUtils.SetVisible (extraButton.gameObject , true);
                UnityUtils.SetVisible (buyButton.gameObject , false);
            } else if (hero.training == Hero.TrainingState.NEED) {
                _needTraining = true;
                UnityUtils.SetVisible (this.timerObject , false);

                this.heroRightLevel.Text = (hero.level + 1).ToString ();
                this.heroLeftLevel.Text = hero.level.ToString ();
                this.messageText.Text = Strings.GetString ("Train Your Hero!");
                UnityUtils.SetVisible (this.messageText.gameObject , true);
                UnityUtils.SetVisible (this.heroLeftLevelObject , true);
                UnityUtils.SetVisible (this.heroRightLevelObject , true);
                this.messageText.transform.localPosition = new Vector3 (0f , -8f , -1.5f);
                extraButton.Text = Strings.GetString ("Train");

                UnityUtils.SetVisible (extraButton.gameObject , true);
                UnityUtils.SetVisible (buyButton.gameObject , false);

            } else {
                UnityUtils.SetVisible (extraButton.gameObject , false);
                UnityUtils.SetVisible (buyButton.gameObject , false);
                heroRightLevel.Text = hero.level.ToString ();
                UnityUtils.SetVisible (this.heroRightLevelObject , true);
                UnityUtils.SetVisible (this.heroLeftLevelObject , false);
                UnityUtils.SetVisible (this.messageText.gameObject , false);
                UnityUtils.SetVisible (this.timerObject , false);
            }
        }

        // This runs after every branch, so the overlay always matches the flags just set.
        UpdateOverlay ();
    }

    public void Flash () {
        _flash.Start (_app , this.image.gameObject);
    }

    void Update () {
        _flash.Update ();

        // Polling runs only for a slot that SetContent put into the training state.
        if (_updateTimer) {
            bool isTimerReady;
            var result = _app.globalTimers.CheckTimer (_timerId , out isTimerReady);

            if (!isTimerReady && result == TimerState.Present) {
                TimeSpan timeLeft = _app.globalTimers.TimeLeft (_timerId);
                // The text is rewritten only when the seconds component changes, so a running
                // timer refreshes about once per second and not every frame.
                if (_seconds != timeLeft.Seconds) {
                    _seconds = timeLeft.Seconds;
                    this.timerText.Text = GlobalTimers.GetStringByTimeSpan (timeLeft , GlobalTimers.TimeFormat.DD_HH_MM_SS);
                }
            } else if (result == TimerState.PresentButUnavailable) {
                // While the timer is present but unavailable, the text is set once and -1 guards
                // against repeated writes.
                if (_seconds != -1) {
                    _seconds = -1;
                    this.timerText.Text = GlobalTimers.GetStringForUnavailableTime ();
                }
            } else {
                // Any other result, including a timer that reports ready, switches the slot to the
                // completed layout and stops polling. _training stays true, so the overlay remains
                // dark.
                this.messageText.transform.localPosition = new Vector3 (0f , -8f , -1.5f);
                this.messageText.Text = Strings.GetString ("Training Complete!");
                extraButton.Text = Strings.GetString ("Finish");
                UnityUtils.SetVisible (extraButton.gameObject , true);
                UnityUtils.SetVisible (buyButton.gameObject , false);
                UnityUtils.SetVisible (this.timerObject , false);
                _updateTimer = false;
            }
        }
    }
}
