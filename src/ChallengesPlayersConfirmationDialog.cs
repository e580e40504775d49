/*
 * Confirms that a challenge was sent. With a soft reward of zero it hides the coin icon, reward
 * label and amount, and shows the OK caption. Otherwise it shows the amount with the collect
 * caption. Any button closes the dialog.
 */
using Zenmetor.Localization;

public class ChallengesPlayersConfirmationDialog : AbstractButtonsDialog
{
    public SpriteText title;
    public SpriteText mainText;
    public SpriteText buttonText;

    public UnityEngine.GameObject coins;
    public SpriteText reward;
    public SpriteText rewardAmount;

    protected override string GetPrefabName()
    {
        return "ChallengesPlayersConfirmationDialog";
    }

    public static ChallengesPlayersConfirmationDialog ShowDialog(App app, int rewardSoft)
    {
        ChallengesPlayersConfirmationDialog ret = ShowDialog(app, "ChallengesPlayersConfirmationDialog") as ChallengesPlayersConfirmationDialog;
        ret.Initialize(rewardSoft);
        return ret;
    }

    private void Initialize(int rewardSoft)
    {
        title.Text = Strings.GetString("IDS_CHALLENGE_SENT_TITLE");
        UnityUtils.Scale(title);
        mainText.Text = Strings.GetString("IDS_CHALLENGE_SENT_TEXT");
        UnityUtils.Scale(mainText);

        // Only exactly 0 hides the reward; any other value, negative ones included, takes the else
        // branch and shows its number.
        if(rewardSoft == 0)
        {
            UnityUtils.SetVisible(coins, false);
            UnityUtils.SetVisible(reward.gameObject, false);
            UnityUtils.SetVisible(rewardAmount.gameObject, false);
            buttonText.Text = Strings.GetString("IDS_CHALLENGE_SENT_BTN_OK");
            UnityUtils.Scale(buttonText);
        }
        else
        {
            reward.Text = Strings.GetString("IDS_CHALLENGE_PLAYER_REWARD");
            UnityUtils.Scale(reward);
            rewardAmount.Text = rewardSoft.ToString();
            UnityUtils.Scale(rewardAmount);
            buttonText.Text = Strings.GetString("IDS_CHALLENGE_SENT_BTN_COLLECT");
            UnityUtils.Scale(buttonText);
        }

        

        // The dialog subscribes to its own ButtonPressed event, so every button id leads to
        // CloseDialog.
        ButtonPressed += Handle_ButtonPressed;
    }

    private void Handle_ButtonPressed(string buttonID)
    {
        CloseDialog();
    }
}
