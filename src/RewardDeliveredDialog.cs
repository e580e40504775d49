/*
 * Shows the result of opening a mystery box, plays a horizontal roulette of reward views that
 * scrolls through the box's possible rewards, and then offers collect, open or buy another, or
 * reroll. Initialize takes the first reward as the current one and keeps the rest as a queue of
 * free opens (tryNumber 0) and bonus entries. GenerateRouletteItems builds a shuffled strip with
 * the current reward at index 0, and BuildAnimationIn or Roll chain ActionSequences around an
 * Action_Roll step. That step calls StartRolling and waits for OnRollingFinished, which Update
 * raises once the randomly chosen time curve ends. Update maps elapsed time through the curve to a
 * fractional index for ScrollToIndex, which poses, hides and clips every item. The speed-up button
 * raises the static UIAnimationCurves.timeScale to 10 while allowed, and each sequence sets it
 * back to 1 at its end.
 */
using System.Collections.Generic;
using Zenmetor.Localization;
using UnityEngine;

public class RewardDeliveredDialog : AbstractDialog
{
    /// <summary>
    /// One instantiated reward view on the strip. index is its position in _rouletteItems and sets
    /// its phase in ScrollToIndex. texts and roots cache the sprite components whose clipping is
    /// switched on and off.
    /// </summary>
    private class RouletteItem
    {
        /// <summary>
        /// visible mirrors the GameObject's active state, so SetActive runs only when it changes.
        /// clipped records whether a clipping rect is applied, so Unclip runs once, when the item
        /// leaves the clipped band.
        /// </summary>
        public bool visible;
        public bool clipped;
        public Transform transform;
        public RewardDeliveredDialog dialog;
        public UIAnimationCurves curves;
        public ReferenceView rewardView;

        /// <summary>
        /// Set by FillNextRouletteItems and consumed by ScrollToIndex, so the view keeps its old
        /// reward until it has scrolled to sample time 1.
        /// </summary>
        public RewardRef nextRewardRef;

        public int index;

        public SpriteText[] texts;
        public SpriteRoot[] roots;
    }

    public ButtonProcessor speedUpButton;
    public GameObject skipLabel;
    bool _animationSpeedUpPossible;

    /// <summary>
    /// The setter keeps skipLabel's visibility in step with the flag, so the skip hint shows only
    /// while speed-up is allowed.
    /// </summary>
    bool animationSpeedUpPossible
    {
        get { return _animationSpeedUpPossible; }
        set
        {
            _animationSpeedUpPossible = value;
            
            UnityUtils.SetVisible(skipLabel, value);
        }
    }

    public SpriteText titleLabel;
    public RewardDialogElement rewardElement;
    public GameObject hcPriceIcon;
    public GameObject scPriceIcon;
    public GameObject hcRePriceIcon;
    public GameObject scRePriceIcon;
    public SpriteText priceText;
    public SpriteText rePriceText;
    public SpriteText freeText;
    public TextScale freeTextScale;
    public SpriteText mainText;
    public TextScale mainScale;

    public Transform RouletteRoot;

    /// <summary>
    /// Size of the roulette window in RouletteRoot's local units, centred on its origin. It feeds
    /// both the clipping rect and the clip and hide bands in ScrollToIndex.
    /// </summary>
    public Vector2 ViewableArea = new Vector2(820, 232);

    /// <summary>
    /// World-space rect, rebuilt by UpdateClippingRect from RouletteRoot's current matrix. The
    /// sequences recompute it after the box animations, so it follows where the roulette ends up.
    /// </summary>
    private Rect3D _clientClippingRect;

    public UIButton ButtonCollect;
    public UIButton ButtonTryAgain;
    public UIButton ButtonReroll;
    public Transform middleButtonPlaceholder;

    public UIAnimationCurves CurvesBackground;
    public UIAnimationCurves CurvesRollingOverlay;
    public UIAnimationCurves CurvesLeftButton;
    public UIAnimationCurves CurvesMiddleButton;
    public UIAnimationCurves CurvesRightButton;

    public UIAnimationCurves CurvesBoxAppear;
    public UIAnimationCurves CurvesBoxMove;
    public UIAnimationCurves CurvesBoxScale;

    public UIAnimationCurves CurvesRewardItemMove;

    public UIAnimationCurves CurvesBottomLine;
    public UIAnimationCurves CurvesTopLine;

    public UIAnimationCurves CurvesTitle;

    public UIAnimationCurves CurvesBlueSelection;

    /// <summary>
    /// StartRolling picks one of these three at random. The curve maps elapsed seconds to a
    /// fractional strip index, and the time of its last key is the length of the roll.
    /// </summary>
    public AnimationCurve TimeCurve1;
    public AnimationCurve TimeCurve2;
    public AnimationCurve TimeCurve3;
    private float _timeCurveDuration;
    private AnimationCurve _currentCurve;

    /// <summary>
    /// The reward shown in rewardElement. It is always placed at index 0 of the strip.
    /// </summary>
    private ResultedReward _currentReward;

    private List<RouletteItem> _rouletteItems = new List<RouletteItem>();
    private MetaBox _metaBox;
    /// <summary>
    /// Remaining rewards after the current one, consumed from the front. Entries with tryNumber 0
    /// are free opens; any other entry is a bonus shown by CheckForBonus.
    /// </summary>
    private List<ResultedReward> _rewardRefs;
    /// <summary>
    /// The reward strip. It holds at most 3 preview rewards, at most 9 entries before the current
    /// reward is put in front, so at most 10 in all.
    /// </summary>
    private List<RewardRef> _rewardItems = new List<RewardRef>();

    /// <summary>
    /// Real time of the previous Update. The roll therefore advances by real time scaled only by
    /// UIAnimationCurves.timeScale.
    /// </summary>
    private float _lastTime;
    /// <summary>
    /// Elapsed roll time in curve seconds, clamped to _timeCurveDuration.
    /// </summary>
    private float _time;

    /// <summary>
    /// True from StartRolling until Update reaches the end of the curve.
    /// </summary>
    private bool _rolling;

    /// <summary>
    /// Raised by OnStopRolling. Action_Roll subscribes to it so its sequence step finishes when the
    /// roll does.
    /// </summary>
    event System.Action OnRollingFinished;

    static public RewardDeliveredDialog ShowDialog(App app, List<ResultedReward> rewardRefs, MetaBox metaBox)
    {
        return ShowDialog(app, rewardRefs, metaBox, false);
    }
        
    /// <summary>
    /// Loads the prefab through the base ShowDialog, then initializes it. lockMore moves the
    /// collect button to the middle placeholder and hides the try-again and reroll buttons.
    /// </summary>
    static public RewardDeliveredDialog ShowDialog(App app, List<ResultedReward> rewardRefs, MetaBox metaBox, bool lockMore)
    {
        RewardDeliveredDialog dialog = ShowDialog(app, "RewardDeliveredDialog") as RewardDeliveredDialog;
        dialog.Initialize(rewardRefs, metaBox, lockMore);
        return dialog;
    }
    
    protected override string GetPrefabName()
    {
        return "RewardDeliveredDialog";
    }

    /// <summary>
    /// rewardRefs must hold at least one element. It is copied, so the RemoveAt calls here and
    /// later leave the caller's list untouched. The title depends on whether the current reward is
    /// a bonus (tryNumber not 0).
    /// </summary>
    void Initialize(List<ResultedReward> rewardRefs, MetaBox metaBox, bool lockMore)
    {
        _rewardRefs = new List<ResultedReward>(rewardRefs);
        _metaBox = metaBox;

        _currentReward = rewardRefs[0];
        _rewardRefs.RemoveAt(0);


        if (_currentReward.rewardRef.tryNumber == 0)
        {
            titleLabel.Text = Strings.GetString("Reward delivered!");
        }
        else
        {
            titleLabel.Text = Strings.GetStringFormat("Bonus reward for {0} purchases!", _currentReward.rewardRef.tryNumber);
        }
        
        rewardElement.SetContent(_currentReward.rewardRef, _app.coreCtx);

        // Only the currency strings "hard" and "soft" show an icon; any other value hides both
        // price icons.
        UnityUtils.SetVisible(hcPriceIcon, metaBox.boxShopItem.currency == "hard");
        UnityUtils.SetVisible(scPriceIcon, metaBox.boxShopItem.currency == "soft");
        priceText.Text = metaBox.boxShopItem.price.ToString();
        mainText.Text = Strings.GetString("Buy 1 More");
        mainScale.Scale();
        
        freeText.Text = string.Empty;
        freeTextScale.Scale();

        UnityUtils.SetVisible(hcRePriceIcon, metaBox.boxShopItem.currency == "hard");
        UnityUtils.SetVisible(scRePriceIcon, metaBox.boxShopItem.currency == "soft");
        rePriceText.Text = metaBox.boxShopItem.retryPrice.ToString();

        // Handlers are attached once per dialog; the collect, try-again and reroll actions all
        // come through these ButtonProcessor events.
        ButtonCollect.GetComponent<ButtonProcessor>().OnButtonPressed += OnCollectButtonPressed;
        ButtonTryAgain.GetComponent<ButtonProcessor>().OnButtonPressed += OnTryAgainButtonPressed;
        ButtonReroll.GetComponent<ButtonProcessor>().OnButtonPressed += OnRerollButtonPressed;

        // If free opens remain, collecting is blocked and the main button becomes a free "Open 1
        // More". For example, a queue of [free, bonus, free] gives "x2 left".
        int freeRewards = CountWithoutBonuses(_rewardRefs);

        if (freeRewards > 0)
        {
            ButtonCollect.GetComponent<ButtonProcessor>().buttonEnebled = false;
            UnityUtils.SetVisible(hcPriceIcon, false);
            UnityUtils.SetVisible(scPriceIcon, false);
            priceText.Text = string.Empty;
            mainText.Text = Strings.GetStringFormat("Open 1 More");
            mainScale.Scale();
            freeText.Text = Strings.GetStringFormat("x{0} left", freeRewards);
            freeTextScale.Scale();
        }
        if (lockMore)
        {
            ButtonCollect.transform.parent = middleButtonPlaceholder;
            ButtonCollect.transform.localPosition = Vector3.zero;

            UnityUtils.SetVisible(ButtonTryAgain.gameObject, false);
            UnityUtils.SetVisible(ButtonReroll.gameObject, false);
        }

        // Runs the intro and the first roll straight away; the buttons are shown by that sequence.
        BuildAnimationIn();

        speedUpButton.OnButtonPressed += Handle_SpeedUpButtonPressed;
    }

    private void Handle_SpeedUpButtonPressed()
    {
        // timeScale is static, so this speeds up every UIAnimationCurves and Update's roll delta
        // until a sequence resets it to 1.
        if (animationSpeedUpPossible)
        {
            UIAnimationCurves.timeScale = 10f;
            animationSpeedUpPossible = false;
        }
    }

    /// <summary>
    /// Counts only entries with tryNumber 0, so bonus entries never count as opens left. An empty
    /// list gives 0.
    /// </summary>
    private int CountWithoutBonuses(List<ResultedReward> rewards)
    {
        int freeRewards = 0;
        foreach (var resultedReward in rewards)
        {
            if (resultedReward.rewardRef.tryNumber == 0)
            {
                freeRewards++;
            }
        }
        return freeRewards;
    }
    
    /// <summary>
    /// Instantiates one curves prefab under RouletteRoot for each strip entry, so the item count is
    /// fixed by the first strip. Resetting _lastTime at the end keeps the setup time out of the
    /// first Update delta.
    /// </summary>
    void InitializeRoulette()
    {
        foreach (var reward in _rewardItems)
        {
            GameObject curvesObject = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "RewardViewRouletteCurves");
            curvesObject.transform.parent = RouletteRoot;
            curvesObject.transform.localPosition = Vector3.zero;

            ReferenceView rewardView = ReferenceView.Create(curvesObject.transform);

            RouletteItem item = new RouletteItem();

            item.index = _rouletteItems.Count;
            item.rewardView = rewardView;
            item.dialog = this;
            item.curves = curvesObject.GetComponent<UIAnimationCurves>();
            item.transform = curvesObject.transform;
            item.visible = true;
            
            _rouletteItems.Add(item);

            // The true argument includes inactive children, so the cached components also cover
            // parts that are hidden at this moment.
            item.roots = item.curves.GetComponentsInChildren<SpriteRoot>(true);
            item.texts = item.curves.GetComponentsInChildren<SpriteText>(true);
            // Elements are collected before posing at time 0, so every item starts at the
            // beginning of its curve.
            item.curves.CollectElements();
            item.curves.SetRelativeTime(0);
        }
        _lastTime = GetCurrentTime();
    }

    /// <summary>
    /// Builds the strip from the box's random rewards. It skips hero packs the player already has
    /// and any entry with the current reward's id, so that reward appears only once, at the front.
    /// Each pick takes a random candidate and inserts it at a random position.
    /// </summary>
    void GenerateRouletteItems()
    {
        List<RewardRef> previewRewards = new List<RewardRef>();
        List<RewardRef> otherRewards = new List<RewardRef>();
        foreach (var rewardRef in _metaBox.boxRef.randomRewards)
        {
            if ((rewardRef.type == RewardRef.RewardType.HERO_PACK) && _app.coreCtx.IsThereHero(rewardRef.rewardId))
            {
                continue;
            }
            if (rewardRef.rewardId == _currentReward.rewardRef.rewardId)
            {
                continue;
            }
            if (rewardRef.preview)
            {
                previewRewards.Add(rewardRef);
            }
            else
            {
                otherRewards.Add(rewardRef);
            }
        }

        _rewardItems.Clear();

        // Preview rewards go in first, up to 3. Other rewards then fill up to 9, so with few
        // preview rewards more of the others are used.
        while ((_rewardItems.Count < 3) && (previewRewards.Count > 0))
        {
            int pickIndex = Random.Range(0, previewRewards.Count);
            int insertIndex = Random.Range(0, _rewardItems.Count + 1);
            _rewardItems.Insert(insertIndex, previewRewards[pickIndex]);
            previewRewards.RemoveAt(pickIndex);
        }

        while ((_rewardItems.Count < 9) && (otherRewards.Count > 0))
        {
            int pickIndex = Random.Range(0, otherRewards.Count);
            int insertIndex = Random.Range(0, _rewardItems.Count + 1);
            _rewardItems.Insert(insertIndex, otherRewards[pickIndex]);
            otherRewards.RemoveAt(pickIndex);
        }

        // Find returns only the first entry that is runic or of legendary or higher rarity. Only
        // that one is moved.
        RewardRef rareItem = _rewardItems.Find(a =>
        {
            if (a.type == RewardRef.RewardType.ITEM)
            {
                IItemRef itemRef = Reference.FindIItemRef(a.rewardId);
                if (itemRef.IsRunic() || itemRef.GetItemRef().rarity >= ItemRef.Rarity.LEGENDARY)
                {
                    return true;
                }
            }

            return false;
        });

        if (rareItem != null)
        {
            _rewardItems.Remove(rareItem);
            // Random.Range with ints excludes the upper bound, so this is 0 or 1. A 0 sends the
            // rare item to the end; a 1 keeps it at the front, where the current reward then
            // pushes it to index 1.
            int randomPosition = 0;
            if (Random.Range(0, 2) == 0)
            {
                randomPosition = _rewardItems.Count;
            }
            _rewardItems.Insert(randomPosition, rareItem);
        }

        // The current reward always sits at index 0, after all the shuffling.
        _rewardItems.Insert(0, _currentReward.rewardRef);
    }
    
    private float GetCurrentTime()
    {
        // realtimeSinceStartup ignores Time.timeScale, so the roll keeps its own timing even if
        // game time is scaled.
        return Time.realtimeSinceStartup;
    }


    /// <summary>
    /// Assigns each view's reward at once, used before the first roll. Item i takes strip entry i.
    /// </summary>
    void FillRouletteItems()
    {
        int index = 0;
        foreach (var rouletteItem in _rouletteItems)
        {
            rouletteItem.rewardView.SetReference(_rewardItems[index]);
            ++index;
        }
    }

    /// <summary>
    /// Same mapping as FillRouletteItems, but deferred through nextRewardRef. Views already on
    /// screen change only after they scroll past sample time 1.
    /// </summary>
    void FillNextRouletteItems()
    {
        int index = 0;
        foreach (var rouletteItem in _rouletteItems)
        {
            rouletteItem.nextRewardRef = _rewardItems[index];
            ++index;
        }
    }

    public void StartRolling()
    {
        // Resets the clock and hides the title; Update then drives the roll until _time reaches
        // the curve's end.
        _time = 0;
        _rolling = true;
        UnityUtils.SetVisible(titleLabel.gameObject, false);
        
        SoundManager.PlaySound("RuletStart");
        
        int index = Random.Range(0, 3);
        if (index == 0)
        {
            _currentCurve = TimeCurve1;
        }
        else if (index == 1)
        {
            _currentCurve = TimeCurve2;
        }
        else
        {
            _currentCurve = TimeCurve3;
        }
        // The duration is the time of the curve's last key, so each time curve needs at least one
        // key.
        int last = _currentCurve.length - 1;
        _timeCurveDuration = _currentCurve[last].time;
    }

    /// <summary>
    /// Builds and starts the closing sequence. In order, it shows the overlay, turns off speed-up,
    /// plays the selection and reward move, then plays title, lines, box and buttons together with
    /// each button delayed 0 to 0.2 s. After that come the background, hiding the overlay and
    /// CloseDialog.
    /// </summary>
    void BuildAnimationOut()
    {
        ActionSequence sequence = new ActionSequence();
        sequence.Add(new Action_CallCompleteOnTerminate(() => { UnityUtils.SetVisible(
            CurvesRollingOverlay.gameObject, true); }));

        sequence.Add(new ActionCall(() =>
        {
            animationSpeedUpPossible = false;
        }));
        
        sequence.Add(new ActionAccord(
            new Action_RealtimeCurves(CurvesBlueSelection),
            new Action_RealtimeCurves(CurvesRewardItemMove)
        ));

        // Keyframe is a struct, so the changed copy must be written back with MoveKey. The same
        // key, with value 1, also replaces ScaleY's key 1. Key index 1 must exist on both curves.
        var key = CurvesBoxAppear.ScaleX.keys[1];
        key.value = 1;
        CurvesBoxAppear.ScaleX.MoveKey(1, key);
        CurvesBoxAppear.ScaleY.MoveKey(1, key);
        CurvesBlueSelection.SetRelativeTime(0);
        // CollectElements on the box runs while the blue selection is posed at time 0. The
        // selection is then posed at 1 again.
        CurvesBoxAppear.CollectElements();
        CurvesBlueSelection.SetRelativeTime(1);

        // RemoveKey shifts later keys down. This changes the title's scale curves for the rest of
        // this dialog's life, which ends with this sequence.
        CurvesTitle.ScaleX.RemoveKey(1);
        CurvesTitle.ScaleY.RemoveKey(1);

        sequence.Add(new ActionAccord(
            new Action_RealtimeCurves(CurvesTitle),
            new Action_RealtimeCurves(CurvesTopLine),
            new Action_RealtimeCurves(CurvesBottomLine),
            new Action_RealtimeCurves(CurvesBoxAppear),
            new ActionSequence(
                new ActionAccord(
                    new ActionSequence(
                        new ActionDelayRealtimeSec(Random.Range(0f, 0.2f)),
                        new Action_RealtimeCurves(CurvesLeftButton)
                    ),
                    new ActionSequence(
                        new ActionDelayRealtimeSec(Random.Range(0f, 0.2f)),
                        new Action_RealtimeCurves(CurvesMiddleButton)
                    ),
                    new ActionSequence(
                        new ActionDelayRealtimeSec(Random.Range(0f, 0.2f)),
                        new Action_RealtimeCurves(CurvesRightButton)
                    )
                )
            )
        ));

        sequence.Add(new Action_RealtimeCurves(CurvesBackground));

        sequence.Add(new Action_CallCompleteOnTerminate(() => { UnityUtils.SetVisible(
            CurvesRollingOverlay.gameObject, false); }));
        
        sequence.Add(new Action_CallCompleteOnTerminate(() => { CloseDialog(); }));
        
        sequence.Start();
    }

    /// <summary>
    /// Prepares the first roll: it sets clipping, builds the strip, creates and fills the items,
    /// and poses every animation at time 0. It then runs the intro: background, box appear, roll,
    /// selection and box move, then lines, reward move, box scale, sound and buttons together, then
    /// the title.
    /// </summary>
    void BuildAnimationIn()
    {
        UpdateClippingRect();

        GenerateRouletteItems();
        InitializeRoulette();
        FillRouletteItems();

        CurvesBackground.CollectElements();
        CurvesBackground.SetRelativeTime(0);

        CurvesRollingOverlay.CollectElements();
        CurvesRollingOverlay.SetRelativeTime(0);

        CurvesLeftButton.CollectElements();
        CurvesLeftButton.SetRelativeTime(0);
        CurvesMiddleButton.CollectElements();
        CurvesMiddleButton.SetRelativeTime(0);
        CurvesRightButton.CollectElements();
        CurvesRightButton.SetRelativeTime(0);

        CurvesBlueSelection.CollectElements();
        CurvesBlueSelection.SetRelativeTime(0);

        CurvesBoxAppear.AlternativeSpriteTextColorMethod = true;
        CurvesBoxAppear.CollectElements();
        CurvesBoxAppear.SetRelativeTime(0);

        CurvesBoxMove.CollectElements();
        CurvesBoxMove.SetRelativeTime(0);

        CurvesRewardItemMove.CollectElements();
        CurvesRewardItemMove.SetRelativeTime(0);

        CurvesTopLine.CollectElements();
        CurvesTopLine.SetRelativeTime(0);
        CurvesBottomLine.CollectElements();
        CurvesBottomLine.SetRelativeTime(0);

        CurvesTitle.CollectElements();
        CurvesTitle.SetRelativeTime(0);

        CurvesBoxScale.CollectElements();
        CurvesBoxScale.SetRelativeTime(0);

        ActionSequence sequence = new ActionSequence();

        // Speed-up is allowed from the start of the intro until it reaches its end.
        sequence.Add(new ActionCall(() =>
        {
            animationSpeedUpPossible = true;
        }));

        
        sequence.Add(new Action_CallCompleteOnTerminate(() => { UnityUtils.SetVisible(
            CurvesRollingOverlay.gameObject, true); }));

        sequence.Add(new Action_RealtimeCurves(CurvesBackground));
        sequence.Add(new Action_CallCompleteOnTerminate(() =>
        {
            // Positions and clips the items at index 0 before the box appears. With index 0, item
            // 0 is sampled at 0.5.
            ScrollToIndex(0);
        }));
        sequence.Add(new Action_RealtimeCurves(CurvesBoxAppear));

        sequence.Add(new Action_CallCompleteOnTerminate(() =>
        {
            // Recomputed after the box has appeared, because RouletteRoot's world matrix is read
            // at the moment this is called.
            UpdateClippingRect();
        }));

        sequence.Add(new Action_Roll(this));

        sequence.Add(new Action_RealtimeCurves(CurvesBlueSelection));
        sequence.Add(new Action_RealtimeCurves(CurvesBoxMove));

        sequence.Add(new ActionAccord(
            new Action_RealtimeCurves(CurvesTopLine),
            new Action_RealtimeCurves(CurvesBottomLine),
            new Action_RealtimeCurves(CurvesRewardItemMove),
            new Action_RealtimeCurves(CurvesBoxScale),
            new ActionCall(() =>
            {
                SoundManager.PlaySound("RuletEnd");
            }),
            new ActionSequence(
                new ActionAccord(
                    new ActionSequence(
                        new ActionDelayRealtimeSec(Random.Range(0f, 0.2f)),
                        new Action_RealtimeCurves(CurvesLeftButton)
                    ),
                    new ActionSequence(
                        new ActionDelayRealtimeSec(Random.Range(0f, 0.2f)),
                        new Action_RealtimeCurves(CurvesMiddleButton)
                    ),
                    new ActionSequence(
                        new ActionDelayRealtimeSec(Random.Range(0f, 0.2f)),
                        new Action_RealtimeCurves(CurvesRightButton)
                    )
                )
            )
        ));

        sequence.Add(new Action_CallCompleteOnTerminate(() =>
        {
            UpdateClippingRect();
        }));

        sequence.Add(new ActionCall(() => { UnityUtils.SetVisible(titleLabel.gameObject, true); }));
        sequence.Add(new Action_RealtimeCurves(CurvesTitle));
        sequence.Add(new Action_CallCompleteOnTerminate(() => { UnityUtils.SetVisible(
            CurvesRollingOverlay.gameObject, false); }));

        sequence.Add(new ActionCall(() =>
        {
            // Shows at most one pending bonus once the intro has finished.
            CheckForBonus();
        }));

        sequence.Add(new ActionCall(() =>
        {
            animationSpeedUpPossible = false;
        }));

        sequence.Add(new ActionCall(() =>
        {
            // restore anim speed
            UIAnimationCurves.timeScale = 1f;
        }));
        sequence.Start();
    }
                
    /// <summary>
    /// Looks only at the head of the queue. A bonus entry there is shown in its own dialog and
    /// removed. A free entry is left for the next try-again.
    /// </summary>
    private void CheckForBonus()
    {
        // deliver bonus
        if (_rewardRefs.Count > 0)
        {
            if (_rewardRefs[0].rewardRef.tryNumber != 0)
            {
                BonusDeliveringDialog.ShowDialog(
                    _app, _rewardRefs[0].rewardRef, 0, Strings.GetString("IDS_BONUS_MYSTERY_BOX_DELIVERED"), Strings.GetString("Collect"), string.Empty
                    );
                _rewardRefs.RemoveAt(0);
            }
        }
    }
        
    /// <summary>
    /// Builds the rect from the top-left, top-right and bottom-left corners of a ViewableArea-sized
    /// box centred on RouletteRoot's origin, then maps it to world space. For 820 by 232 the
    /// corners are (-410, 116), (410, 116) and (-410, -116).
    /// </summary>
    void UpdateClippingRect()
    {
        _clientClippingRect.FromPoints(
            new Vector3(-ViewableArea.x * 0.5f, ViewableArea.y * 0.5f, 0),
            new Vector3(ViewableArea.x * 0.5f, ViewableArea.y * 0.5f, 0),
            new Vector3(-ViewableArea.x * 0.5f, -ViewableArea.y * 0.5f, 0)
            );
        _clientClippingRect.MultFast(RouletteRoot.localToWorldMatrix);

    }

    /// <summary>
    /// Gives the rect an initial value before the first Update, from the transform as it is at that
    /// time.
    /// </summary>
    void Start()
    {
        UpdateClippingRect();
    }

    /// <summary>
    /// index is a fractional strip position. Item i is sampled at 0.5 + (index - i) * 0.1. For
    /// example, at index 2.5, item 4 samples 0.35 and item 0 samples 0.75, so item i is at
    /// mid-curve when index equals i.
    /// </summary>
    void ScrollToIndex(float index)
    {
        float sampleDelta = .1f;
        float startTime = 0.5f + index * sampleDelta;

        // With ViewableArea.x = 820, items beyond local x 291 either way are clipped, and those
        // beyond 529 are deactivated.
        float clipHalfWidth = ViewableArea.x / 2f - 119f; // - UI_border
        float visibleHalfWidth = ViewableArea.x / 2 + 119f; // + UI_border


        // first sample anim & set clipping rect
        foreach (RouletteItem item in _rouletteItems)
        {
            float sampleTime = startTime - item.index * sampleDelta;
            // Sampling happens before the visibility test, so hidden items still move and can
            // become visible again.
            item.curves.Sample(sampleTime);


            bool clip = (item.transform.localPosition.x < -clipHalfWidth || item.transform.localPosition.x > clipHalfWidth);
            bool visible = (item.transform.localPosition.x >= -visibleHalfWidth && item.transform.localPosition.x <= visibleHalfWidth);

            if (!visible && item.visible)
            {
                item.visible = false;
                MonoUtils.SetActive(item.transform, false);
            }
            else if (visible && !item.visible)
            {
                item.visible = true;
                MonoUtils.SetActive(item.transform, true);
            }

            // Inactive items skip the reward swap and the clipping update, so their clip state
            // stays as it was.
            if (!item.visible)
            {
                continue;
            }

            // A deferred reward is swapped in once the item reaches the end of its curve. For
            // example, at index 7, item 2 samples 1.0.
            if (sampleTime >= 1.0f)
            {
                if (item.nextRewardRef != null)
                {
                    item.rewardView.SetReference(item.nextRewardRef);
                    item.nextRewardRef = null;
                }
            }
            if (clip)
            {
                // The rect is reassigned every call while the item is clipped, so recomputed rects
                // reach it. Unclip runs only on the transition back.
                item.clipped = true;
                foreach (SpriteRoot spriteRoot in item.roots)
                {
                    spriteRoot.ClippingRect = _clientClippingRect;
                }
                foreach (SpriteText spriteText in item.texts)
                {
                    spriteText.ClippingRect = _clientClippingRect;
                }

            }
            else if (item.clipped)
            {
                item.clipped = false;
                foreach (SpriteRoot spriteRoot in item.roots)
                {
                    spriteRoot.Unclip();
                }
                foreach (SpriteText spriteText in item.texts)
                {
                    spriteText.Unclip();
                }
            }
        }
    }

    void Update()
    {
        // Delta relative time for animation speed up
        float time = GetCurrentTime();
        // Multiplying by timeScale makes the speed-up button shorten the roll too, not just the
        // curve animations.
        float deltaTime = (time - _lastTime) * UIAnimationCurves.timeScale;
        _lastTime = time;

        if (_rolling && (_time < _timeCurveDuration))
        {
            _time += deltaTime;
            // Clamping makes the final ScrollToIndex sample the curve exactly at its last key
            // before finishing. For example, with a 4 s curve, _time 3.9 and a scaled delta of
            // 0.5, _time becomes 4.
            if (_time >= _timeCurveDuration)
            {
                _time = _timeCurveDuration;
                _rolling = false;
            }
            ScrollToIndex(_currentCurve.Evaluate(_time));
            if (!_rolling)
            {
                // Raised after the final scroll, so Action_Roll finishes with the strip at its end
                // position.
                OnStopRolling();
            }
        }
    }

    void OnStopRolling()
    {
        // Invoking an event with no subscribers would throw, hence the null check.
        if (OnRollingFinished != null)
        {
            OnRollingFinished();
        }
    }

    void OnCollectButtonPressed()
    {
        // Clears the app's mystery-box flags before the exit sequence closes the dialog.
        _app.MysteryBoxYouWonShown = false;
        _app.onMysteryBoxSpin = false;
        BuildAnimationOut();
    }

    /// <summary>
    /// Picks the next reward for try-again. A free open takes the head of the queue and updates the
    /// "left" label, or restores the price display when none remain. Otherwise it offers a
    /// purchase. It returns false only when the purchase can't be made, and then no roll starts.
    /// </summary>
    bool SelectNextCurrentReward()
    {
        if (CountWithoutBonuses(_rewardRefs) > 0)
        {
            _currentReward = _rewardRefs[0];
            _rewardRefs.RemoveAt(0);

            if (CountWithoutBonuses(_rewardRefs) > 0)
            {
                freeText.Text = Strings.GetStringFormat("x{0} left", CountWithoutBonuses(_rewardRefs));
                freeTextScale.Scale();
            }
            else
            {
                UnityUtils.SetVisible(hcPriceIcon, _metaBox.boxShopItem.currency == "hard");
                UnityUtils.SetVisible(scPriceIcon, _metaBox.boxShopItem.currency == "soft");
                priceText.Text = _metaBox.boxShopItem.price.ToString();
                mainText.Text = Strings.GetString("Buy 1 More");
                mainScale.Scale();
                
                freeText.Text = string.Empty;
                freeTextScale.Scale();
            }

            return true;
        }
        else
        {
            if (StandardDialog.CanBuyDialog(_app, _metaBox.boxShopItem.currency == "hard", _metaBox.boxShopItem.price, _metaBox.boxShopItem.id))
            {
                GameAnalytics.Log_MYSTERY_BOX_PURCHASE(_metaBox.boxRef.id, _metaBox.boxShopItem.currency, _metaBox.boxShopItem.price, 1);

                // The box is charged and opened here. The first result becomes current, and a
                // second result, if any, is queued at the end, where CheckForBonus can show it
                // later.
                List<ResultedReward> rewardsRefs = _metaBox.box.Open(_app.coreCtx);

                _currentReward = rewardsRefs[0];

                if (rewardsRefs.Count > 1)
                {
                    _rewardRefs.Add(rewardsRefs[1]);
                }

                // Marks core data as needing a save after the purchase changed it.
                _app.saveFlags.Set(SaveManager.SaveType.Core);

                return true;
            }
            // can't purchase
            return false;
        }
    }

    private void OnRerollButtonPressed()
    {
        // Reroll runs from the confirmation dialog's ButtonPressed event.
        RerollConfirmationDialog.ShowDialog(_app, _currentReward.rewardRef).ButtonPressed += Reroll;
    }

    private void Reroll(string confirmButtonID)
    {
        // Only the "yes" button rerolls. The charge uses retryPrice with the hard-currency flag.
        // The previous reward is taken back with RobReward before a new one is generated and
        // given, then the roulette plays again.
        if (confirmButtonID == "yes")
        {
            if (StandardDialog.CanBuyDialog(_app, true, _metaBox.boxShopItem.retryPrice, "Reroll " + _metaBox.boxShopItem.id))
            {
                RewardRef.RobReward(_app, _currentReward.reward, _metaBox.boxRef);

                _currentReward.rewardRef = _metaBox.box.GenerateReward(_app.coreCtx);

                _currentReward.reward = RewardRef.GiveReward(_app, _currentReward.rewardRef);

                Roll();
            }
        }
    }
    
    private void OnTryAgainButtonPressed()
    {
        if (!SelectNextCurrentReward())
        {
            return;
        }

        Roll();
    }
    
    /// <summary>
    /// Rolls again on the existing items. A fresh strip is written into nextRewardRef, so views
    /// change as they scroll past. After the roll, rewardElement gets the new current reward. The
    /// collect button is re-enabled only when no free opens remain.
    /// </summary>
    private void Roll()
    {
        GenerateRouletteItems();
        FillNextRouletteItems();

        ActionSequence sequence = new ActionSequence();

        sequence.Add(new ActionCall(() =>
        {
            animationSpeedUpPossible = true;
        }));
        
        sequence.Add(new Action_CallCompleteOnTerminate(() => { UnityUtils.SetVisible(
            CurvesRollingOverlay.gameObject, true); }));

        // The selection, overlay, reward move and box scale play together before the roll starts.
        sequence.Add(new ActionAccord(
            new Action_RealtimeCurves(CurvesBlueSelection),
            new Action_RealtimeCurves(CurvesRollingOverlay),
            new Action_RealtimeCurves(CurvesRewardItemMove),
            new Action_RealtimeCurves(CurvesBoxScale)
                                  ));


        sequence.Add(new Action_CallCompleteOnTerminate(() =>
        {
            UpdateClippingRect();
        }));

        sequence.Add(new Action_Roll(this));
        
        sequence.Add(new Action_RealtimeCurves(CurvesBlueSelection));

        sequence.Add(new ActionAccord(
            new Action_RealtimeCurves(CurvesRollingOverlay),
            new Action_RealtimeCurves(CurvesBoxScale)
        ));

        sequence.Add(new Action_CallCompleteOnTerminate(() =>
        {
            SoundManager.PlaySound("RuletEnd");
        }));
        
        sequence.Add(new Action_CallCompleteOnTerminate(() =>
        {
                UpdateClippingRect();
        }));

        sequence.Add(new Action_CallCompleteOnTerminate(() =>
        {
            // The new content is applied while the move animation is posed at 0. Elements are then
            // re-collected so the new views are included, and it is posed at 1 before the next
            // step plays it.
            CurvesRewardItemMove.SetRelativeTime(0);
            rewardElement.SetContent(_currentReward.rewardRef, _app.coreCtx);
            CurvesRewardItemMove.CollectElements();
            CurvesRewardItemMove.SetRelativeTime(1);
        }));

        sequence.Add(new Action_RealtimeCurves(CurvesRewardItemMove));

        sequence.Add(new Action_CallCompleteOnTerminate(() => { UnityUtils.SetVisible(
            CurvesRollingOverlay.gameObject, false); }));

        sequence.Add(new Action_CallCompleteOnTerminate(() =>
        {
            CheckForBonus();
        }));

        sequence.Add(new Action_CallCompleteOnTerminate(() =>
        {
            UnityUtils.SetVisible(titleLabel.gameObject, true);
        }));
        sequence.Add(new Action_CallCompleteOnTerminate(() =>
        {
            // Collecting stays disabled while free opens remain, so those rewards are opened
            // first.
            if (CountWithoutBonuses(_rewardRefs) == 0)
            {
                ButtonCollect.GetComponent<ButtonProcessor>().buttonEnebled = true;
            }
        }));

        sequence.Add(new ActionCall(() =>
        {
            animationSpeedUpPossible = false;
        }));

        sequence.Add(new ActionCall(() =>
        {
            // restore anim speed
            UIAnimationCurves.timeScale = 1f;
        }));
        sequence.Start();
    }
    
    /// <summary>
    /// A sequence step that starts the dialog's roll and finishes when OnRollingFinished fires.
    /// Release unsubscribes, so a later roll doesn't finish a step that has already ended.
    /// </summary>
    public class Action_Roll : Action_CompleteOnTerminate
    {
        protected RewardDeliveredDialog _dialog;

        public Action_Roll(RewardDeliveredDialog dialog)
        {
            _dialog = dialog;
        }

        public override void Start()
        {
            base.Start();
            _dialog.OnRollingFinished += OnRollingFinished;
            _dialog.StartRolling();
        }

        protected override void Release()
        {
            _dialog.OnRollingFinished -= OnRollingFinished;
            base.Release();
        }

        void OnRollingFinished()
        {
            Finish();
        }

        /// <summary>
        /// Left empty, so completing this step has no extra effect.
        /// </summary>
        protected override void Complete()
        {
        }
    }
}
