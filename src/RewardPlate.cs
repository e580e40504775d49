/*
 * Fills one difficulty plate with reward icons and reports taps on it. SetContent sets the skull
 * frame and the lock for the plate's difficulty, then adds item views to rewardAlligner in a fixed
 * order. A difficulty already passed gets two question marks; otherwise the plate gets a star and
 * the first loot entry. In both cases the money view comes last. Awake subscribes to the plate's
 * ButtonProcessor, so each press raises OnPlatePressed with this plate.
 */
using UnityEngine;
using System;

public partial class RewardPlate : MonoBehaviour
{
	#region Objects
	public UISpritesAlligner rewardAlligner;
	public PackedSprite skull;
	public GameObject scullLock;
	public GameObject selection;
	#endregion

	/// <summary>
	/// Shared x/y scale applied to every view added to the aligner; z stays 1.
	/// </summary>
	private static float _itemScale = 0.75f;

	public MissionDifficulty selfDifficulty { get; private set;}
	public bool selfIsElite { get; private set; }

	public event Action<RewardPlate> OnPlatePressed;

	/// <summary>
	/// Starts true so that the first assignment of false in SetContent passes the setter's change
	/// check and hides the selection object.
	/// </summary>
	private bool _selected = true;
	public bool selected 
	{
        get 
		{ 
			return _selected; 
		}
        set 
		{ 
			if (_selected != value)
			{
				_selected = value;
				UnityUtils.SetVisible(selection, value);	
			}
		}
    }
    
	public void SetContent(UIContext uiContext, MissionDifficulty selfDifficulty, MissionDifficulty passedDifficulty, bool isElite, BattleRef.LootConf lootConf, int money, bool isHC)
    {
		selected = false;
        this.selfDifficulty = selfDifficulty;
        selfIsElite = isElite;

		// Elite plates use the frames three above the normal ones: a difficulty whose value is 1
		// plays frame 1, or frame 4 when elite.
		int frame = (int)selfDifficulty + (isElite ? 3 : 0);
		skull.PlayAnim(frame);

		// Locked only when this difficulty is two or more steps beyond the passed one: self 3 and
		// passed 1 differ by 2 and show the lock, while self 2 and passed 1 do not.
		UnityUtils.SetVisible(scullLock, (selfDifficulty - passedDifficulty > 1));

		if (passedDifficulty >= selfDifficulty)
		{
			GameObject questionMarkObject = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "ItemView");
			ItemView questionMarkView = questionMarkObject.GetComponent<ItemView>();	
			questionMarkView.SetSpecialContent(ItemView.SpecialContent.QUESTION);
			
			questionMarkView.transform.localScale = new Vector3(_itemScale, _itemScale, 1);
			rewardAlligner.AddObject(questionMarkObject);

            GameObject questionMarkObject2 = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "ItemView");
            ItemView secondQuestionMarkView = questionMarkObject2.GetComponent<ItemView>();
            secondQuestionMarkView.SetSpecialContent(ItemView.SpecialContent.QUESTION);

            secondQuestionMarkView.transform.localScale = new Vector3(_itemScale, _itemScale, 1);
            rewardAlligner.AddObject(questionMarkObject2);
        }
		else
		{
			GameObject starObject = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "ItemView");
			ItemView starView = starObject.GetComponent<ItemView>();	
			starView.SetSpecialContent(ItemView.SpecialContent.STAR);

			starObject.transform.localScale = new Vector3(_itemScale, _itemScale, 1);
			rewardAlligner.AddObject(starObject);

            // Items take priority over currencies, and only the first entry of either list is
            // shown. If both lists are null or empty, no loot view is added.
            ReferenceView referenceView = null;
            if (null != lootConf.items && 0 < lootConf.items.Count)
            {
                referenceView = ReferenceView.CreateItem(lootConf.items[0], uiContext.app.coreCtx);
            }
            else if (null != lootConf.lootCurrencies && 0 < lootConf.lootCurrencies.Count)
            {
                referenceView = ReferenceView.CreateCurrency(lootConf.lootCurrencies[0]);
            }

            if (null != referenceView)
            {
                referenceView.transform.localScale = new Vector3(_itemScale, _itemScale, 1);
                rewardAlligner.AddObject(referenceView.gameObject);
            }
		}

		// The money view is added after either branch, so it always ends the row.
		GameObject moneyObject = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "ReferenceView");
		ReferenceView moneyView = moneyObject.GetComponent<ReferenceView>();	
		moneyView.SetMoney(isHC, money);
		moneyObject.transform.localScale = new Vector3(_itemScale, _itemScale, 1);
		rewardAlligner.AddObject(moneyObject);
	}

	#region Handlers
	void Awake()
	{
		GetComponent<ButtonProcessor>().OnButtonPressed += HandlePlatePressing;
	}
    #endregion // Handlers

	#region Methods
	private void HandlePlatePressing()
	{
		LangUtils.InvokeEvent(OnPlatePressed, this);
	}
	
	#endregion // Methods
}
