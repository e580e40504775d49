/*
 * Represents one hero slot with a portrait, a message label, and change and buy buttons.
 * SetContent decides what is shown from three things: whether a class or a hero is present,
 * whether the slot is required, and whether it is only a preview. Taps on the portrait, change or
 * buy button are forwarded through three Action fields, each passing the item itself. Flash tints
 * the portrait with a TintColorFlash, which Update steps every frame. Initialize must be called
 * first, because it stores the App that Flash passes on.
 */
using UnityEngine;
using System;
using Zenmetor.Localization;

public class HeroStartItem : MonoBehaviour {
    public GameObject darkOverlay;
    public SpriteText selectHero;
    public SpriteText messageText;
    public UIButton changeButton;
    public UIButton buyButton;

    public GameObject selection;
    /// <summary>
    /// The setter keeps the selection object's visibility in step with the flag.
    /// </summary>
    public bool selected {
        get { return _selected; }
        set {
            _selected = value;
            UnityUtils.SetVisible (selection , value);
        }
    }
    public PackedSprite image;

    public Action<HeroStartItem> OnItemPressed;
    public Action<HeroStartItem> OnItemChange;
    public Action<HeroStartItem> OnItemBuy;

    private App _app;
    private ClassHeroRef _classRef;
    private bool _needTraining;
    private bool _underTraining;
    /// <summary>
    /// This starts true, but the setter does not run for it, so the selection object is only
    /// touched once selected is assigned. SetContent assigns it false.
    /// </summary>
    private bool _selected = true;

    private TintColorFlash _flash = new TintColorFlash();

    public bool NeedTraining() {
        return _needTraining;
    }
    public bool UnderTraining() {
        return _underTraining;
    }

    public ClassHeroRef GetClassRef() {
        return (_classRef);
    }

    /// <summary>
    /// Call once before use. This wires the three button handlers and stores the App used by Flash.
    /// </summary>
    public void Initialize (App app) {
        _app = app;
        this.GetComponent<ButtonProcessor> ().OnButtonPressed += OnPortraitPressed;
        buyButton.GetComponent<ButtonProcessor> ().OnButtonPressed += OnBuyButtonPressed;
        changeButton.GetComponent<ButtonProcessor> ().OnButtonPressed += OnChangeButtonPressed;
    }

    private void OnPortraitPressed () {
        LangUtils.InvokeEvent (OnItemPressed, this);
    }

    private void OnChangeButtonPressed () {
        LangUtils.InvokeEvent (OnItemChange, this);
    }

    private void OnBuyButtonPressed () {
        LangUtils.InvokeEvent (OnItemBuy, this);
    }

    /// <summary>
    /// if Hero == null and classRef != null --> hero class is vacant and can be purchased
    /// if Hero == null and classRef == null --> neither class nor hero in this place
    /// </summary>
    /// <param name="heroClass"></param>
    /// <param name="hero"></param>
    /// <param name="required">Required</param>
    /// <param name="preview">Hero To Battle is currently empty and item is only for preview</param>
    public void SetContent (ClassHeroRef heroClass, Hero hero, bool required,bool preview) {
        _classRef = heroClass;
        selected = false;

        bool isCurHero = hero != null;
        bool isCurHeroClass = heroClass != null;
        // The "select hero" prompt appears only when there is no class for this slot, and the
        // portrait then plays the "None" animation.
        UnityUtils.SetVisible (this.selectHero.gameObject ,!isCurHeroClass);

        this.image.PlayAnim (isCurHeroClass ? heroClass.texturePortrait : ("None"));

        string text = string.Empty;
        bool visibleMessage = false;

        if (isCurHero) {
            _needTraining = hero.training == Hero.TrainingState.NEED;
            _underTraining = hero.training == Hero.TrainingState.UNDER;
        }

        // A required slot always has the dark overlay and no change button. The buy button appears
        // only when no hero is assigned.
        if (required) {
            visibleMessage = !isCurHero;
            UnityUtils.SetVisible (this.changeButton.gameObject ,false);
            UnityUtils.SetVisible (this.buyButton.gameObject ,!isCurHero);
            UnityUtils.SetVisible (this.darkOverlay , true);
            text = Strings.GetString ("Required for this mission!");
        } else {
            // Preview slots have the overlay on and both buttons hidden, and they show the preview
            // label.
            if (preview) {
                visibleMessage = !isCurHero;
                UnityUtils.SetVisible (this.changeButton.gameObject ,false);
                UnityUtils.SetVisible (this.buyButton.gameObject ,false);
                UnityUtils.SetVisible (this.darkOverlay , true);
                text = Strings.GetString ("IDS_BATTLE_START_PREVIEW_HERO_LABEL");
            } else {
                // In an ordinary slot, the change button appears only when a hero is present, and
                // the message text stays empty.
                visibleMessage = isCurHero;
                UnityUtils.SetVisible (this.darkOverlay , false);
                UnityUtils.SetVisible (this.buyButton.gameObject , false);
                UnityUtils.SetVisible (this.changeButton.gameObject , isCurHero);
            }
        }

        // The flag only picks a y position for the message and never toggles its visibility. The
        // values are 19 with a hero, 36 without one, and 5 otherwise.
        if (visibleMessage) {
            float y = isCurHero ? 
                19f 
                : 
                36f;
            Vector3 lpos = this.messageText.transform.localPosition;
            this.messageText.transform.localPosition = new Vector3 (lpos.x , y , lpos.z);
        } else {
            Vector3 lpos = this.messageText.transform.localPosition;
            this.messageText.transform.localPosition = new Vector3 (lpos.x , 5f , lpos.z);
        }

        this.messageText.Text = text;
    }

    /// <summary>
    /// Requires Initialize to have run, since _app is passed to the flash.
    /// </summary>
    public void Flash () {
        _flash.Start (_app , this.image.gameObject);
    }

    void Update () {
        _flash.Update ();
    }
}
