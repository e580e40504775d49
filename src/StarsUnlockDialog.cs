/*
 * Offers to buy the stars missing for an unlock with hard currency, at one unit per star. A
 * successful purchase flags a full save, raises OnUnlocked and closes the dialog; the close button
 * only closes it.
 */
using System;
using System.Linq;
using UnityEngine;

public class StarsUnlockDialog : AbstractDialog
{
    private const int _starPrice = 1;

    public SpriteText   messageText;
    public SpriteText   priceText;
    public UIButton     unlockButton;
    public UIButton     closeButton;

    private int         _price;

    public event Action OnUnlocked;

    public static StarsUnlockDialog ShowDialog(App app, int starsHave, int starsRequired)
    {
        var dialog = AbstractDialog.ShowDialog(app, "StarsUnlockDialog") as StarsUnlockDialog;
        dialog.Initialize(starsHave, starsRequired);

        return dialog;
    }

    protected override string GetPrefabName() { return "StarsUnlockDialog"; }

    private void Initialize(int starsHave, int starsRequired)
    {
        // Missing stars times the unit price: 30 required and 24 held gives 6.
        _price = (starsRequired - starsHave) * _starPrice;

        var format = Zenmetor.Localization.Strings.GetString("IDS_STARS_REQUIRED_DIALOG_MESSAGE");
        // The format receives the required count first and the held count second.
        messageText.Text = String.Format(format, starsRequired, starsHave);
        priceText.Text = _price.ToString();

        unlockButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnUnlockButtonTap;
        closeButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnCloseButtonTap;
    }

    private void OnUnlockButtonTap()
    {
        // Passing true asks CanBuyDialog to check the price against hard currency; nothing else
        // happens when it returns false.
        if (StandardDialog.CanBuyDialog(_app, true, _price, "Stars Unlock"))
        {
            _app.saveFlags.Set(SaveManager.SaveType.All);

            LangUtils.InvokeEvent(OnUnlocked);

            CloseDialog();
        }
    }

    private void OnCloseButtonTap()
    {
        CloseDialog();
    }
}
