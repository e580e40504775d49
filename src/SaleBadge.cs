/*
 * Shows a sale badge for a shop item with a timed override: the discount value and a countdown.
 * The badge is hidden on Awake and shown once SetContent or SetHeroPackContent receives a non-null
 * item. After that, Update reformats the remaining time every frame and hides the badge once less
 * than one second is left.
 */
using UnityEngine;

public class SaleBadge : MonoBehaviour {
	public SpriteText timeText;
	public SpriteText saleValueText;
	public TextScale timeScale;
	public TextScale saleScale;

	ShopConfigItem _overridedItem = null;

	public void SetContent(ShopConfigItem overridedItem) {
		_overridedItem = overridedItem;

		UnityUtils.SetVisible(gameObject, overridedItem != null);

		if (overridedItem == null) {
			return;
		}
		
		// The discount is set only when the label exists. Hero packs hide the badge instead, and
		// types not listed here show a sale of 0.
		if(saleValueText!=null)
		{ 
			int sale = 0;
			if (overridedItem is ItemShopItem) {
				sale = (overridedItem as ItemShopItem).Sale();
			} else if (overridedItem is CurrencyShopItem) {
				sale = (overridedItem as CurrencyShopItem).Sale();
			} else if (overridedItem is HeroPackShopItem) {
				UnityUtils.SetVisible(gameObject, false);
				// hero packs here have different kind of promotion, not %. also we don't show for them
				return;
			} else if (overridedItem is BoxShopItem) {
				sale = (overridedItem as BoxShopItem).Sale();
			}
			SetSale(sale);
		}
	}


	/// <summary>
	/// Sets the hero pack content, works different way with normal items
	/// </summary>
	/// <param name="overridedItem">Overrided item.</param>
	/// <param name="uiContext">User interface context.</param>
	public void SetHeroPackContent(HeroPackShopItem overridedItem, UIContext uiContext) {
		// Hero packs compute their discount from the UI context, with no type check.
		_overridedItem = overridedItem;

		UnityUtils.SetVisible(gameObject, overridedItem != null);

		if (overridedItem == null) {
			return;
		}
		
		SetSale(overridedItem.Sale(uiContext));
	}


	void SetSale(int sale) {
		// In the Chinese locales a sale of 100 or less is shown as (100 - sale) / 10, so a sale of
		// 30 gives 7. Larger values use the percent format.
		if (Zenmetor.Localization.Strings.Locale == "zh-Hant" || Zenmetor.Localization.Strings.Locale == "zh-Hans") {
            if (sale > 100) {
                saleValueText.Text = Zenmetor.Localization.Strings.GetStringFormat("{0}% OFF", sale);
            } else {
                saleValueText.Text = Zenmetor.Localization.Strings.GetStringFormat("IDS_ZH_SALE_LABEL_LESS_100", (100.0f - sale) / 10.0f);
            }
		} else {
			saleValueText.Text = Zenmetor.Localization.Strings.GetStringFormat("{0}% OFF", sale);
		}

		if (saleScale != null) {
			saleScale.Scale();
		}
	}

	void Update() {
		if (!UnityUtils.GetVisible(gameObject) || _overridedItem == null) {
			return;
		}

		string oldText = timeText.Text;
		var timeLeft = _overridedItem.overrideTimeLeft;

		// The badge is hidden, but the text is still updated this frame. From the next frame on,
		// Update returns early because the badge is invisible.
		if (timeLeft.TotalSeconds < 1) {
			UnityUtils.SetVisible(gameObject, false);
		}

		// The larger units win: 1 day 5 hours shows "1d05h", 3 hours 7 minutes shows "03h07m", and
		// anything under an hour shows minutes and seconds.
		if (timeLeft.Days > 0) {
			timeText.Text = Zenmetor.Localization.Strings.GetStringFormat("{0}d{1:D2}h",timeLeft.Days,timeLeft.Hours);
		} else if (timeLeft.Hours > 0) {
			timeText.Text = Zenmetor.Localization.Strings.GetStringFormat("{0:D2}h{1:D2}m", timeLeft.Hours, timeLeft.Minutes);
		} else {
			timeText.Text = Zenmetor.Localization.Strings.GetStringFormat("{0:D2}m{1:D2}s", timeLeft.Minutes, timeLeft.Seconds);
		}

		// The text is rescaled only when it changed, not on every frame.
		if (timeScale != null && oldText != timeText.Text) {
			timeScale.Scale();
		}
	}

	void Awake() {
		UnityUtils.SetVisible(gameObject, false);
	}
}
