/*
 * Builds a row of boss buttons for a mission block, with an arrow between neighbouring buttons,
 * and tracks which button is selected. Taps change the selection and are passed on through its
 * events.
 */
using System;
using UnityEngine;

public class MissionBlockElement: MonoBehaviour
{
	public UISpritesAlligner buttonsAlligner;
	public UISpritesAlligner arrowsAlligner;
	public GameObject arrow;

	private BossButton _currentButton;
	private HeadHunterEventSpecific.MissionBlock _block;

	public event Action<BossButton> OnBossButtonTaped;
	public event Action<BossButton> OnBossInfoButtonTaped;

	public BossButton currentButton
	{
		get
		{
			return _currentButton;
		}
	}

	public bool currentButtonIsLast
	{
		get
		{
			return buttonsAlligner.sprites[buttonsAlligner.sprites.Count - 1].GetComponent<BossButton>() == _currentButton;
		}
	}

	public void SetContent(HeadHunterEventSpecific.MissionBlock block)
	{
		// When a block is replaced, handlers are removed from the old buttons before the aligners
		// are reset.
		if (_block != null)
		{
			foreach (var s in buttonsAlligner.sprites)
			{
				BossButton b = s.GetComponent<BossButton>();
				b.OnBossTapped -= Handle_BossButtonTapped;
				b.OnBossInfoTapped -= Handle_BossInfoButtonTapped;
			}
			buttonsAlligner.Reset();
			arrowsAlligner.Reset();
			_currentButton = null;
		}

		_block = block;

		bool lastCompleted = true;
		for (int i = 0; i < _block.missions.Count; i++)
		{
			BossButton button = AssetBundlesUtils.LoadAndInstantiateUIPrefab<BossButton>();
			buttonsAlligner.AddObject(button.gameObject);
			button.OnBossTapped += Handle_BossButtonTapped;
			button.OnBossInfoTapped += Handle_BossInfoButtonTapped;
			button.selected = false;
			Mission mission = block.missions[i];
			button.SetMission(mission);
			// A completed mission is COMPLETED; otherwise it is UNLOCKED when the mission before
			// it is completed, with the first counting as following a completed one, and LOCKED if
			// not. For example, [done, done, not, not] gives COMPLETED, COMPLETED, UNLOCKED,
			// LOCKED.
			BossButton.State state =
				mission.isCompleted ? BossButton.State.COMPLETED :
				(lastCompleted ? BossButton.State.UNLOCKED : BossButton.State.LOCKED);
			button.SetState(state);
			
			lastCompleted = mission.isCompleted;

			// If several missions are unlocked, the last one stays selected.
			if (state == BossButton.State.UNLOCKED)
			{
				_currentButton = button;
				_currentButton.selected = true;
			}
		}

		// When no mission is unlocked, for example when all are completed, the first button is
		// selected.
		if (_currentButton == null)
		{
			_currentButton = buttonsAlligner.sprites[0].GetComponent<BossButton>();
			_currentButton.selected = true;
		}

		// Adds one arrow fewer than there are missions, one for each gap.
		for (int i = 0; i < _block.missions.Count - 1; i++)
		{
			GameObject obj = UnityEngine.Object.Instantiate(arrow) as GameObject;
			obj.name = string.Format("arrow {0}", i);
			arrowsAlligner.AddObject(obj);
		}
	}

	private void Handle_BossButtonTapped(BossButton bossButton)
	{
		_currentButton.selected = false;
		_currentButton = bossButton;
		_currentButton.selected = true;

		LangUtils.InvokeEvent(OnBossButtonTaped, bossButton);
	}

	private void Handle_BossInfoButtonTapped(BossButton bossButton)
	{
		LangUtils.InvokeEvent(OnBossInfoButtonTaped, bossButton);
	}
}
