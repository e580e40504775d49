/*
 * Asks the player to confirm a retry that gives up a reward, and describes that reward in the
 * message. Initialize turns the reward into a name. For items, currency and money it wraps the
 * name in an RGBA color prefix and a closing "[#]", using the shop's rarity text colors. It then
 * formats the name into the localized question and rescales the text.
 */
using UnityEngine;

public class RerollConfirmationDialog : AbstractButtonsDialog
{
    public SpriteText text;
    public TextScale textScale;

    protected override string GetPrefabName()
    {
        return "RerollConfirmationDialog";
    }

    public static RerollConfirmationDialog ShowDialog(App app, RewardRef reward)
    {
        RerollConfirmationDialog comp = ShowDialog(app, "RerollConfirmationDialog") as RerollConfirmationDialog;
        comp.Initialize(reward);
        return comp;
    }

    private void Initialize(RewardRef rewardRef)
    {
        string rewardName = string.Empty;
        switch (rewardRef.type)
        {
            case RewardRef.RewardType.ITEM:
                IItemRef itemIRef = Reference.GetIItemRef(rewardRef.rewardId);
                // Runic items always use the first color; other items index the table by their
                // rarity.
                Color colorTxtItem = _app.conf.shopConfig.rarityTextColors[itemIRef.IsRunic() ? 0 : (int)itemIRef.GetItemRef().rarity];
                // The invariant culture keeps decimal points as dots, so a color of (1, 0.5, 0)
                // becomes "RGBA(1,0.5,0,1)" in every locale instead of using commas that would
                // clash with the separators.
                string colorItem = string.Format(System.Globalization.CultureInfo.InvariantCulture, "RGBA({0},{1},{2},1)", colorTxtItem.r, colorTxtItem.g, colorTxtItem.b);
                rewardName = colorItem + new ItemProperties(itemIRef, _app.coreCtx).GetFullItemNameLocalized(false)+"[#]";
                break;

            case RewardRef.RewardType.CURRENCY:
                BaseCurrencyRef currencyRef = Reference.Get<BaseCurrencyRef>(rewardRef.rewardId);
                Color colorTxtcurrency = _app.conf.shopConfig.rarityTextColors[(int)currencyRef.rarity];
                string colorCurrency = string.Format(System.Globalization.CultureInfo.InvariantCulture, "RGBA({0},{1},{2},1)", colorTxtcurrency.r, colorTxtcurrency.g, colorTxtcurrency.b);
                rewardName = colorCurrency + currencyRef.name + ": " + rewardRef.amount.ToString()+"[#]";
                break;

            case RewardRef.RewardType.MONEY:
                int rarity = 0;
                string nameMoney = string.Empty;
                // Soft money uses color index 0 and hard money index 2; any other id keeps index 0
                // and an empty name.
                if (rewardRef.rewardId == "soft")
                {
                    rarity = 0;
                    nameMoney = Zenmetor.Localization.Strings.GetString("coins");
                }
                else if (rewardRef.rewardId == "hard")
                {
                    rarity = 2;
                    nameMoney = Zenmetor.Localization.Strings.GetString("IDS_GEMS2_ANDROID");
                }
                Color colorMoney = _app.conf.shopConfig.rarityTextColors[rarity];
                string colorM = string.Format(System.Globalization.CultureInfo.InvariantCulture, "RGBA({0},{1},{2},1)", colorMoney.r, colorMoney.g, colorMoney.b);
                rewardName = colorM + nameMoney + ": " + rewardRef.amount.ToString()+"[#]";
                break;
                
            case RewardRef.RewardType.HERO_PACK:
                HeroPackRef heroPackRef = Reference.Get<HeroPackRef>(rewardRef.rewardId);
                ClassHeroRef heroRef = Reference.Get<ClassHeroRef>(heroPackRef.heroRef);
                // Hero packs show the name of the pack's hero, with no color markup.
                rewardName = heroRef.name;

                break;
        }

        // A reward type not handled above leaves rewardName empty. Scaling runs after the text is
        // set so it measures the final message.
        text.Text = Zenmetor.Localization.Strings.GetStringFormat("You will lose {0} if you try again. Are you sure?", rewardName);
        textScale.Scale();
    }
}
