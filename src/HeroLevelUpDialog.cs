/*
 * Shows a level-up dialog for one hero. It fills its labels from the hero's class reference, the
 * configured skill-point price and the party level, then spawns a 3D hero view and plays an intro
 * sequence of UI curves. The hero's level-up clip is advanced by hand in Update using real time,
 * and it stays frozen until a step inside the intro sequence clears _pauseHero. Both buttons lead
 * to an outro sequence that closes the dialog. The skill-points button only does so after
 * StandardDialog.CanBuyDialog accepts the configured price. While either sequence runs, a modal
 * overlay is kept visible.
 */
using UnityEngine;
using Zenmetor.Localization;
using CampaignObjects.Valterix;

public class HeroLevelUpDialog : AbstractDialog {
    public SpriteText skillPointsText;
    public SpriteText partyLevelText;
    public SpriteText doublePointsPriceText;
    public SpriteText heroClassText;
    public UIButton collectButton;
    public UIButton skillPointsButton;
    public SimpleSprite hero3DViewBounds;

    public GameObject portraitGroup;
    public GameObject modalOverlay;

    public UIAnimationCurves curvesBackground;
    public UIAnimationCurves curvesPortraitGroup;
    public UIAnimationCurves curvesLevelUpIn;
    public UIAnimationCurves curvesLevelUpOut;
    public UIAnimationCurves curvesSkillPointsIn;
    public UIAnimationCurves curvesCollectButton;
    public UIAnimationCurves curvesAddPointButton;

    private Hero _hero;
    private Hero3DView _hero3DView;
    private Animation _heroAnimation;
    /// <summary>
    /// While true, Update does not advance the hero animation. Initialize sets it, and the intro
    /// sequence clears it 0.5 s into its level-up step.
    /// </summary>
    private bool _pauseHero;
    /// <summary>
    /// Holds the last Time.realtimeSinceStartup sample. Update takes frame deltas from it, so the
    /// hero animates by real time and not by Time.timeScale.
    /// </summary>
    private float _time;

    public event System.Action OnCollectButtonTap;
    public event System.Action OnAddPointButtonTap;

    #region Show dialog
	
    /// <summary>
    /// Initialize must run right away, because Update and the button handler rely on _hero and
    /// _heroAnimation, which are set there.
    /// </summary>
    public static HeroLevelUpDialog ShowDialog (App app, Hero hero) {
        HeroLevelUpDialog dialog = AbstractDialog.ShowDialog (app, "HeroLevelUpDialog") as HeroLevelUpDialog;
        dialog.Initialize (hero);

        return dialog;
    }

    #endregion

    protected override string GetPrefabName () {
        return "HeroLevelUpDialog";
    }

    private void Initialize (Hero hero) {
        this.heroClassText.Text = Reference.Find<ClassHeroRef> (hero.refId).name;
        this.doublePointsPriceText.Text = _app.conf.heroes.levelUpSkillPointPrice.ToString ();

        string partyLevelFormat = Strings.GetString ("IDS_HERO_LEVEL_UP_DIALOG_PARTY_LEVEL");
        // The label shows coreCtx.partyLevel + 1, so a stored party level of 4 is displayed as 5.
        this.partyLevelText.Text = string.Format (partyLevelFormat, _app.coreCtx.partyLevel + 1);

        this.skillPointsText.Text = Strings.GetString ("IDS_HERO_LEVEL_UP_DIALOG_ADD_POINT_OFFER");

        _hero = hero;
        _pauseHero = true;

        // Both buttons feed one handler, which tells them apart by the button id string.
        this.collectButton.GetComponent<DialogButton>().ButtonPressed += DialogButtonHandler;
        this.skillPointsButton.GetComponent<DialogButton>().ButtonPressed += DialogButtonHandler;

        GameObject heroViewObject = AssetBundlesUtils.LoadAndInstantiatePrefab (App.uiPath + "Hero3DView");
        _hero3DView = heroViewObject.GetComponent<Hero3DView> ();
        _hero3DView.transform.parent = this.transform;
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

        // Seeding the timestamp here makes the first Update delta measure from initialization and
        // not from zero.
        _time = Time.realtimeSinceStartup;
        _heroAnimation = _hero3DView.GetHeroObject ().animation;
        // All clips are stopped, and one state is then enabled by hand with weight 1 at time 0. It
        // is never started with Play; Update moves its time forward.
        _heroAnimation.Stop ();
        AnimationState animation = _heroAnimation ["level_up"];
        // Models that lack a "level_up" clip fall back to "attack1".
        if (animation == null) {
            animation = _heroAnimation ["attack1"];
        }
        animation.enabled = true;
        animation.weight = 1;
        animation.time = 0;

        // This flag is set for the whole time the dialog is up, and DialogButtonHandler clears it
        // on any button press.
        _app.levelUpShown = true;
        BuildAnimationSequenceIn ();
    }

    /// <summary>
    /// Only the first enabled state is stepped, because of the break. Any state other than idle1 is
    /// clamped and disabled once it reaches its length. For example, with length 2.0, time 1.98 and
    /// delta 0.05, the time becomes 2.03, which is clamped to 2.0, and the state is disabled with
    /// weight 0. After that no state is enabled, so the model holds still.
    /// </summary>
    void Update () {
        float currentTime = Time.realtimeSinceStartup;
        float deltaTime = currentTime - _time;
        _time = currentTime;
        // Frames where real time did not advance are skipped.
        if (deltaTime > 0 && !_pauseHero) {
            foreach (AnimationState state in _heroAnimation) {
                if (!state.enabled) continue;
                state.time += deltaTime;
                if (state.time >= state.length && state.name != "idle1") {
                    state.time = state.length;
                    state.enabled = false;
                    state.weight = 0;
                }
                break;
            }
        }
    }

    private void DialogButtonHandler (string buttonId) {
        // The flag is cleared before the branch, so it is reset even when a skill-point purchase
        // is declined and the dialog stays open.
        _app.levelUpShown = false;
        if (buttonId == "Collect") {
            _app.saveFlags.Set (SaveManager.SaveType.Core);
            LangUtils.InvokeEvent (OnCollectButtonTap);
            BuildAnimationSequenceOut ();
        } else if (buttonId == "SkillPoints") {
            int currentPrice = _app.conf.heroes.levelUpSkillPointPrice;
            // When CanBuyDialog returns false, nothing further happens and the dialog remains
            // open, so the player can still press Collect.
            if (StandardDialog.CanBuyDialog (_app, true, currentPrice, "Skill Points")) {
                _app.saveFlags.Set (SaveManager.SaveType.Core);
                // The button is disabled and then visually dimmed. Color * 0.7 scales all four
                // channels, so white (1,1,1,1) becomes (0.7,0.7,0.7,0.7), which also lowers alpha.
                skillPointsButton.GetComponent<ButtonProcessor> ().SetDisabled();

                SpriteText[] texts = skillPointsButton.GetComponentsInChildren<SpriteText> ();
                foreach (SpriteText text in texts) {
                    text.SetColor(((text.Color * 0.7f)));
                }
                PackedSprite[] sprites = skillPointsButton.GetComponentsInChildren<PackedSprite> ();
                foreach (PackedSprite sprite in sprites) {
                    sprite.SetColor((sprite.Color * 0.7f));
                }

                // One bonus point is granted per accepted purchase. The button is disabled just
                // above, so a second tap through it is blocked.
                _hero.bonusSkillPoints = _hero.bonusSkillPoints + 1;
                GameAnalytics.Log_CURRENCY_SINK (GameAnalytics.SINK.DoubleSkillsPoint, "hard", currentPrice, _hero.refId);
                LangUtils.InvokeEvent (OnAddPointButtonTap);
                BuildAnimationSequenceOut ();
            }
        }
    }

    /// <summary>
    /// Each curve set gathers its elements and is reset to relative time 0. This places every
    /// element in its starting pose before the sequence runs, and it must happen here because the
    /// outro reuses these same collected sets.
    /// </summary>
    private void BuildAnimationSequenceIn () {
        curvesBackground.CollectElements ();
        curvesBackground.SetRelativeTime (0f);
        curvesPortraitGroup.CollectElements ();
        curvesPortraitGroup.SetRelativeTime (0f);
        curvesLevelUpIn.CollectElements ();
        curvesLevelUpIn.SetRelativeTime (0f);
        curvesSkillPointsIn.CollectElements ();
        curvesSkillPointsIn.SetRelativeTime (0f);
        curvesCollectButton.CollectElements ();
        curvesCollectButton.SetRelativeTime (0f);
        curvesAddPointButton.CollectElements ();
        curvesAddPointButton.SetRelativeTime (0f);

        ActionSequence seq = new ActionSequence ();
        seq.Add (new Action_CallCompleteOnTerminate (delegate {
            UnityUtils.SetVisible (this.modalOverlay, true);
        }));

        seq.Add (new Action_CallCompleteOnTerminate (delegate {
            SoundManager.PlaySound ("LevelUp");
        }));

        seq.Add (new Action_RealtimeCurves (curvesBackground));
        seq.Add (new Action_RealtimeCurves (curvesPortraitGroup));
        // Level-up curves are grouped in an ActionAccord with a branch that waits 0.5 s of real
        // time, unpauses the hero, and then starts both button curves, each after its own delay.
        // The skill-points curves are a further member of the group.
        seq.Add (new ActionAccord (
            new Action_RealtimeCurves (curvesLevelUpIn),
            new ActionSequence (
            new ActionDelayRealtimeSec (0.5f),

            new Action_CallCompleteOnTerminate (delegate {
            _pauseHero = false;
        }),

            new ActionAccord (
            new ActionSequence (
            new ActionDelayRealtimeSec (UnityEngine.Random.Range (0f, 0.2f)),
            new Action_RealtimeCurves (curvesCollectButton)
        ),
            new ActionSequence (
            new ActionDelayRealtimeSec (UnityEngine.Random.Range (0f, 0.2f)),
            new Action_RealtimeCurves (curvesAddPointButton)
        ))),
            new Action_RealtimeCurves (curvesSkillPointsIn)
        ));
        // Hiding the overlay after the intro's last step re-enables input on the dialog's buttons.
        seq.Add (new Action_CallCompleteOnTerminate (delegate {
            UnityUtils.SetVisible (this.modalOverlay, false);
        }));

        seq.Start ();
    }

    /// <summary>
    /// Only curvesLevelUpOut is collected here. The other sets were collected in
    /// BuildAnimationSequenceIn and are replayed with a second argument of -1.
    /// </summary>
    private void BuildAnimationSequenceOut () {
        curvesLevelUpOut.CollectElements ();

        ActionSequence seq = new ActionSequence ();
        seq.Add (new Action_CallCompleteOnTerminate (delegate {
            UnityUtils.SetVisible (this.modalOverlay, true);
        }));


        seq.Add (new ActionAccord (
            new ActionSequence (
                new ActionAccord (
                new Action_RealtimeCurves (curvesSkillPointsIn, -1),
                new Action_RealtimeCurves (curvesLevelUpOut),
                new ActionSequence (
                    new ActionDelayRealtimeSec (UnityEngine.Random.Range (0f, 0.2f)),
                    new Action_RealtimeCurves (curvesCollectButton, -1)
                ),
                new ActionSequence (
                    new ActionDelayRealtimeSec (UnityEngine.Random.Range (0f, 0.2f)),
                    new Action_RealtimeCurves (curvesAddPointButton, -1)
                ),
                new Action_RealtimeCurves (curvesBackground, -1),
                new Action_RealtimeCurves (curvesPortraitGroup, -1)
            ))
        )
        );

        // CloseDialog runs as the last step, so the dialog is closed only after every outro curve
        // has finished.
        seq.Add (new Action_CallCompleteOnTerminate (delegate {
            UnityUtils.SetVisible (this.modalOverlay, false);
            CloseDialog ();
        }));

        seq.Start ();
    }
}
