/*
 * Shows one featured shop item with its view, name, description, price and buy button, rolling the
 * panel out and back in when the item changes. Each SetItem builds an ActionSequence of hide,
 * apply and show; a null or EMPTY item only hides. A new call terminates any sequence still
 * running before starting its own. The nested hide and show actions share _hidden and _moving with
 * the component and drive rollAnimationCurve forwards or backwards. Buying raises
 * FeaturedItemBought with the item last applied.
 */
using System;
using System.Collections.Generic;

using Zenmetor.Localization;
using UnityEngine;

using Object = UnityEngine.Object;

public class FeaturedItemGui : MonoBehaviour
{
	public event Action<MetaItem> FeaturedItemBought;

	public UIAnimationCurves rollAnimationCurve;

	public Transform itemViewPlaceholder;

	public ItemDescriptionLabel descriptionLabel;

	public SpriteText nameText;
	
	public GameObject discountBackground;	
	public GameObject regularBackground;
	
	public SpriteText regularPriceText;
	public SpriteText oldPriceText;
	
	public GameObject regularHCicon;
	public GameObject regularSCicon;
	
	public GameObject oldHCicon;
	public GameObject oldSCicon;
	
	public Transform buyPlaceholder;
	
	/// <summary>
	/// The running hide/apply/show sequence, replaced by each SetItem call.
	/// </summary>
	private ActionSequence settingSequence;

	private CustomButton buyButton;

	private MetaItem _currentItem;

	/// <summary>
	/// Starts true, so the first hide finishes at once and the first show plays the roll-in.
	/// </summary>
	private bool _hidden = true;
	private ItemView _itemView;

	/// <summary>
	/// True while a roll animation plays; hide and show both finish immediately while it is set.
	/// </summary>
	private bool _moving;

	public void SetItem(MetaItem metaItem)
	{
		List<GameAction> actions = new List<GameAction>();
		
		if (metaItem == null || metaItem.state.Has(MetaItem.State.EMPTY))
		{
			actions.Add(new HideGuiAction(this));
		}
		else
		{
			actions.Add(new HideGuiAction(this));
			actions.Add(new ActionCall(() => ApplyItem(metaItem)));
			actions.Add(new ShowGuiAction(this));
		}

		// Terminating first stops an older sequence from applying its item after this newer one.
		if (settingSequence != null)
		{
			settingSequence.Terminate();
		}

		settingSequence = new ActionSequence(actions);
		settingSequence.Start();
	}


	/// <summary>
	/// Same flow as the single-item overload, but the apply step also builds a comparison
	/// description against compareItem.
	/// </summary>
	public void SetItem(MetaItem metaItem, MetaItem compareItem)
	{
		List<GameAction> actions = new List<GameAction>();


		if (metaItem == null || metaItem.state.Has(MetaItem.State.EMPTY))
		{
			actions.Add(new HideGuiAction(this));
		}
		else
		{
			actions.Add(new HideGuiAction(this));
			actions.Add(new ActionCall(() => ApplyAndCompareItem(metaItem, compareItem)));
			actions.Add(new ShowGuiAction(this));
		}

		if (settingSequence != null)
		{
			settingSequence.Terminate();
		}

		settingSequence = new ActionSequence(actions);
		settingSequence.Start();
	}

	private void Awake()
	{
		// The buy button is created in code and placed at the origin of buyPlaceholder.
		buyButton = CustomButton.CreateButton(CustomButton.Size.small, CustomButton.Colour.GREEN, Strings.GetString("Buy"), "buy", true);

		buyButton.transform.parent = buyPlaceholder;
		buyButton.transform.localPosition = Vector3.zero;

		buyButton.OnButtonPressed += Handle_BuyButtonTap;

		_itemView = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "ItemView").GetComponent<ItemView>();
		_itemView.transform.parent = itemViewPlaceholder;
		_itemView.transform.localPosition = Vector3.zero;
	}

	private void Handle_BuyButtonTap()
	{
		// _currentItem is set only by ApplyItem for INSHOP items, so it is null until one has been
		// applied.
		LangUtils.InvokeEvent(FeaturedItemBought, _currentItem);
	}

	private void ApplyItem(MetaItem metaItem)
	{
		if (metaItem == null)
			return;

		// Items without the INSHOP flag leave the previous content on screen, while the sequence
		// still goes on to the show step.
		if (!metaItem.state.Has(MetaItem.State.INSHOP))
			return;

		_currentItem = metaItem;

		_itemView.SetMetaItem(metaItem);

		nameText.Text = metaItem.itemProperties.GetFullItemNameLocalized(false);

		descriptionLabel.SetItem(metaItem.itemProperties);

		// On sale, both old and new prices are shown; each currency icon is visible only when the
		// currency string is exactly "hard" or "soft".
		if (metaItem.shopItem.OnSale())
		{
			UnityUtils.SetVisible(regularBackground, false);
			UnityUtils.SetVisible(discountBackground, true);

			oldPriceText.Text = metaItem.shopItem.oldPrice.ToString();
			regularPriceText.Text = metaItem.shopItem.price.ToString();
			
			UnityUtils.SetVisible(regularHCicon.gameObject, metaItem.shopItem.currency == "hard");
			UnityUtils.SetVisible(regularSCicon.gameObject, metaItem.shopItem.currency == "soft");
			
			UnityUtils.SetVisible(oldHCicon.gameObject, metaItem.shopItem.currency == "hard");
			UnityUtils.SetVisible(oldSCicon.gameObject, metaItem.shopItem.currency == "soft");
		}
		else
		{
			UnityUtils.SetVisible(discountBackground, false);
			UnityUtils.SetVisible(regularBackground, true);

			regularPriceText.Text = metaItem.shopItem.price.ToString();
			
			UnityUtils.SetVisible(regularHCicon.gameObject, metaItem.shopItem.currency == "hard");
			UnityUtils.SetVisible(regularSCicon.gameObject, metaItem.shopItem.currency == "soft");
		}
	}

	private void ApplyAndCompareItem(MetaItem metaItem, MetaItem compareItem)
	{
		ApplyItem(metaItem);

		// The comparison text replaces the plain description only when compareItem is given and
		// the item is INSHOP, matching ApplyItem's own check.
		if (compareItem != null && metaItem.state.Has(MetaItem.State.INSHOP))
		{
			descriptionLabel.SetItem(metaItem.itemProperties, compareItem.itemProperties);
		}
	}

	/// <summary>
	/// Rolls the panel out by playing the curve backwards and finishes on the curve's OnFinish. It
	/// finishes at once if the panel is already hidden or another roll is moving.
	/// </summary>
	private class HideGuiAction : GameAction
	{
		private FeaturedItemGui _gui;

		public HideGuiAction(FeaturedItemGui gui)
		{
			_gui = gui;
		}

		public override void Start()
		{
			// Subscribed before the early exit, so Release always has a handler to remove.
			_gui.rollAnimationCurve.OnFinish += Handle_AnimationFinished;

			if (_gui._hidden || _gui._moving)
			{
				Finish();
				return;
			}

			_gui._moving = true;

			// Hidden is marked at the start of the roll-out and the button disabled, so no buy can
			// happen while the panel leaves.
			_gui._hidden = true;
			_gui.buyButton.button.SetDisabled();
			_gui.rollAnimationCurve.Play(-1);
		}

		private void Handle_AnimationFinished()
		{
			Finish();
		}

		protected override void Release()
		{
			_gui._moving = false;
			_gui.rollAnimationCurve.OnFinish -= Handle_AnimationFinished;
		}
	}

	/// <summary>
	/// Rolls the panel in by playing the curve forwards. It finishes at once if the panel is
	/// already shown or a roll is in progress.
	/// </summary>
	private class ShowGuiAction : GameAction
	{
		private FeaturedItemGui _gui;

		public ShowGuiAction(FeaturedItemGui gui)
		{
			_gui = gui;
		}

		public override void Start()
		{
			_gui.rollAnimationCurve.OnFinish += Handle_AnimationFinished;

			if (!_gui._hidden || _gui._moving)
			{
				Finish();
				return;
			}

			_gui._moving = true;

			_gui.rollAnimationCurve.Play(1);
		}

		private void Handle_AnimationFinished()
		{
			Finish();
		}

		/// <summary>
		/// Shown state and the enabled button are set here rather than in Start, so the panel
		/// counts as shown only once the action ends.
		/// </summary>
		protected override void Release()
		{
			_gui._moving = false;
			_gui._hidden = false;
			_gui.buyButton.button.SetEnabled();
			_gui.rollAnimationCurve.OnFinish -= Handle_AnimationFinished;
		}
	}
}
