/*
 * Offers to revive a hero for a hard-currency price that dungeonCtx computes for the current
 * battle. It centres the price label, then shows a 3D view of either the hero or a hero pack
 * playing "idle1", advanced by real time in Update. The revive button reads the price again and
 * closes at once if DungeonEventsResolver already reports a fail or a resurrect. Otherwise it
 * records the revive and invokes the supplied callback, but only after CanBuyDialog accepts. The
 * close button closes the dialog, and so does Escape outside the tutorial.
 */
using UnityEngine;
using Zenmetor.Localization;
using CampaignObjects.Valterix;


public class HeroReviveDialog : AbstractDialog {
    public SpriteText revivePriceText;
    public GameObject softIcon;
    public GameObject hardIcon;
    public SpriteText heroClassText;
    public UIButton reviveButton;
    public UIButton closeButton;
    public SimpleSprite hero3DViewBounds;

    private int _skillPoints;
    private Hero3DView _hero3DView;
    /// <summary>
    /// Invoked with the price paid and the currency string "hard".
    /// </summary>
    private System.Action<int, string> _reviveAction;

    private Animation _heroAnimation;

    float _time;

    #region Show dialog
	
    public static HeroReviveDialog ShowDialog (App app, Hero hero, HeroPackRef heroPack, System.Action<int, string> reviveAction) {
        HeroReviveDialog dialog = AbstractDialog.ShowDialog (app, "HeroReviveDialog") as HeroReviveDialog;
        dialog.Initialize (hero, heroPack, reviveAction);

        return dialog;
    }

    #endregion

    protected override string GetPrefabName () {
        return "HeroReviveDialog";
    }

    private void Initialize (Hero hero, HeroPackRef heroPack, System.Action<int, string> reviveAction) {
        _reviveAction = reviveAction;
        int price = _app.dungeonCtx.GetHeroReviveHardPriceForCurrentBattle ();
        MonoUtils.MoneyIcon ("hard", this.softIcon, this.hardIcon);
        this.revivePriceText.Text = price.ToString ();
        // The price label is centred on x = 40. For example, a label 30 units wide is placed at x
        // = 25.
        float x = 40f - this.revivePriceText.TotalWidth / 2f;
        Vector3 ppos = this.revivePriceText.transform.localPosition;
        this.revivePriceText.transform.localPosition = new Vector3 (x, ppos.y, ppos.z);

        this.heroClassText.Text = Reference.Find<ClassHeroRef> (hero.refId).name;
        this.reviveButton.GetComponent<ButtonProcessor> ().OnButtonPressed += OnRevivePressed;
        this.closeButton.GetComponent<ButtonProcessor> ().OnButtonPressed += OnClosePressed;

        GameObject heroViewObject = AssetBundlesUtils.LoadAndInstantiatePrefab (App.uiPath + "Hero3DView");
        _hero3DView = heroViewObject.GetComponent<Hero3DView> ();
        // The view is parented under the bounds sprite, not under the dialog itself.
        _hero3DView.transform.parent = this.hero3DViewBounds.transform;
        _hero3DView.SetContent (_app,
            new Hero3DView.Profile () {
            screenRect = hero3DViewBounds,
            hero = heroPack == null ? hero : null,
            heroPack = heroPack,
            cameraIndex = 1,
            useFingerRotation = true,
            layerMask = LayerMask.NameToLayer ("Hero3DView2"),
            cameraDepth = 90f,
            useBackground = false,
            useRenderTexture = true
        });

        _time = Time.realtimeSinceStartup;
        _heroAnimation = _hero3DView.GetHeroObject ().animation;
        _heroAnimation.Stop ();
        // This dialog always uses "idle1" and has no fallback, so the model must have that clip.
        AnimationState animation = _heroAnimation ["idle1"];
        animation.enabled = true;
        animation.weight = 1;
        animation.time = 0;
    }

    void Update () {
        if (Input.GetKeyUp (KeyCode.Escape) && !_app.coreCtx.isTutorial) {
            OnClosePressed ();
        }

        float currentTime = Time.realtimeSinceStartup;
        float deltaTime = currentTime - _time;
        _time = currentTime;
        // The first enabled state is advanced without clamping, so idle keeps accumulating time
        // for as long as the dialog stays open.
        if (deltaTime > 0) {
            foreach (AnimationState state in _heroAnimation) {
                if (!state.enabled) continue;
                state.time += deltaTime;
                break;
            }
        }
    }

    private void OnRevivePressed () {
        // The price is read again at press time, so the amount checked and reported matches the
        // battle state at the moment of the tap.
        int currentPrice = _app.dungeonCtx.GetHeroReviveHardPriceForCurrentBattle ();

        DungeonEventsResolver der = _app.dungeonCtx.processes.Get<DungeonEventsResolver> ();
        // If the resolver has already settled the battle as a fail or a resurrect, the dialog
        // closes without any purchase check.
        if (der.isFail || der.isRessurect) {
            CloseDialog ();
            return;
        }

        if (StandardDialog.CanBuyDialog (_app, true, currentPrice, "Revive Price")) {
            _app.saveFlags.Set (SaveManager.SaveType.Core);
            _app.dungeonCtx.RevivePerformed ();
            // The callback fires only after the save flag is set and RevivePerformed has run, and
            // before the dialog closes.
            LangUtils.InvokeEvent (_reviveAction, currentPrice, "hard");
            CloseDialog ();
        }
    }

    private void OnClosePressed () {
        CloseDialog ();
    }
}
