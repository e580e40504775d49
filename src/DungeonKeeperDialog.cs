/*
 * Lists the event's missions as plates in a scroll list and starts a battle when an available one
 * is tapped. Initialize plays the intro animation while a modal overlay blocks input, then builds
 * the list and applies the event's current difficulty. CloseDialog plays the same animation in
 * reverse before the base close, so actions waiting on OnDialogClosed run only afterwards.
 */
using UnityEngine;

public class DungeonKeeperDialog : AbstractEventDialog 
{
    public UIScrollList missionsScrollList;
    public UIAnimationCurves startAnimation;
    public GameObject modalOverlay;
    
    public SpriteText currencyAmountLabel;
    public PackedSprite currencyIcon;

    protected override string GetPrefabName() { return "DungeonKeeperDialog"; }
    
    public static DungeonKeeperDialog ShowDialog(App app, GameEvent gameEvent)
    {
        var dlg = ShowDialog(app, "DungeonKeeperDialog") as DungeonKeeperDialog;
        // Set before Initialize and cleared in CloseDialog.
        app.onDungeonKeeperDialog = true;
        dlg.Initialize(gameEvent);
        return dlg;
    }
    
    protected override void Initialize(GameEvent gameEvent)
    {
        base.Initialize(gameEvent);
        UnityUtils.SetVisible(modalOverlay, true);
        startAnimation.Play();
        startAnimation.OnFinish += () => {
            UnityUtils.SetVisible(modalOverlay, false);
        };
        
        UpdateContent();
        // Goes through the same handler used for difficulty changes, which also rebuilds the
        // mission list.
        Handle_DifficultyChanged(_gameEvent.GetSpecific().subTierDifficulty);
    }
    
    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            CloseDialog();
            _app.CurrentDialogClosed = true;
        }
    }
    
    private void Handle_StartMissionTaped(DungeonKeeperMissionPlate missionPlate)
    {
        var mission = missionPlate.GetMission();
        BattleRef battleRef = null;

        // Only plates in the Available state start a battle; taps in any other state are ignored.
        if (missionPlate.currentState == DungeonKeeperMissionPlate.State.Available)
        {
            battleRef = mission.Battles(0);
            // The mission timer is removed before the battle is entered.
            _app.globalTimers.UnregisterTimer(mission.timerId);

            var battleInfo = new BattleInfo(battleRef.id);
            var enterBattleAction = new MapAction_EnterBattle(_app.mapCtx, battleInfo, mission, true, _gameEvent.GetSpecific().subTierDifficulty);
            // Entering the battle waits for OnDialogClosed, which fires after the reverse close
            // animation.
            OnDialogClosed += () => {enterBattleAction.Start();};
            CloseDialog(); 
        }
        
    }
    
    protected override void UpdateTokensLabel()
    {
        base.UpdateTokensLabel();
        currencyAmountLabel.Text = _app.coreCtx.player.GetCurrency(currencyRef.id).ToString();
    }
    
    /// <summary>
    /// Looks up the BOXES shop group for an item with this id. It reuses the player's Box with the
    /// same reference, or creates one, adds it to the entities and flags a core save. Returns null
    /// when no item matches.
    /// </summary>
    private MetaBox CombineMetaBox(string boxRefID)
    {
        ShopConfigGroup shopConfig = _app.uiCtx.shopConfig.groups[(int)ShopGroup.BOXES];
        foreach (var item in shopConfig.itemRefs)
        {
            BoxShopItem boxShopItem = item.item as BoxShopItem;
            if (boxShopItem.id == boxRefID)
            {
                BoxRef boxRef = Reference.Find<BoxRef>(boxShopItem.id);
                Box box = null;
                foreach (Box existedBox in _app.coreCtx.boxes)
                {
                    if (existedBox.GetReference() == boxRef)
                    {
                        box = existedBox;
                        break;
                    }
                }
                
                if (box == null)
                {
                    box = new Box(boxRef);
                    _app.coreCtx.entities.Add(box);
                    _app.coreCtx.app.saveFlags.Set(SaveManager.SaveType.Core);
                }
                
                return new MetaBox(new MetaBox.Profile()
                {
                    boxRef              = boxRef,
                    box                 = box,
                    boxShopItem         = boxShopItem
                });
            }
        }
        
        return null;
    }
    
    /// <summary>
    /// The overlay blocks input while the animation plays in reverse; the base close runs when it
    /// finishes.
    /// </summary>
    public override void CloseDialog()
    {
        _app.onDungeonKeeperDialog = false;
        UnityUtils.SetVisible(modalOverlay, true);
        startAnimation.Play(-1);
        startAnimation.OnFinish += base.CloseDialog;
    } 
    
    private void UpdateContent()
    {
        // The list is rebuilt from scratch each time, with each plate wrapped in its own container
        // object.
        missionsScrollList.ClearList(true);
        
        var specific = _gameEvent.GetSpecific<DungeonKeeperEventSpecific>();
        
        foreach (var missionInfo in specific.GetAllMissions())
        {
            var container         = new GameObject("Container");
            var listItemContainer = container.AddComponent<UIListItemContainer>();
            var plateObj          = AssetBundlesUtils.CheckLoadAndInstantiatePrefab(App.uiPath + "Dialogs/DungeonKeeperMissionPlate");
            UnityUtils.SetVisible(container, true);
            
            plateObj.transform.parent        = container.transform;
            plateObj.transform.localPosition = Vector3.zero;
            listItemContainer.ScanChildren();
            missionsScrollList.AddItem(listItemContainer);
            
            var missionPlate = plateObj.GetComponent<DungeonKeeperMissionPlate>();
            missionPlate.SetContent(missionInfo.mission, _app, _gameEvent, missionInfo.isUnlocked, missionInfo.unlockEventDayIndex);
            // Linking the start button to the scroll list lets drags that begin on it still scroll
            // the list.
            missionPlate.startButton.SetScrollList(missionsScrollList);
            missionPlate.OnMissionStartTaped += Handle_StartMissionTaped;
        }
        
        missionsScrollList.UpdateCamera();
        
        UpdateTokensLabel();
        currencyIcon.PlayAnim(currencyRef.id);
    }
    
    protected override void Handle_DifficultyChanged(int newDifficulty)
    {
        base.Handle_DifficultyChanged(newDifficulty);
        UpdateContent();
    }
}
