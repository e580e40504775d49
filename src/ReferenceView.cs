using System;
using UnityEngine;

/// <summary>
/// Tile that shows one reference (item, box, hero pack, currency, money) with its counter; it
/// raises OnItemPressed when tapped, and its frame shows whether it is selected. The Create
/// methods instantiate the "ReferenceView" UI prefab, under a parent when one is given.
/// </summary>
public class ReferenceView : MonoBehaviour
{
    public event Action<ReferenceView> OnItemPressed;

    public ButtonProcessor button;
    public GameObject frame;
    public SpriteText counterText;
    public SpriteText counterTextShadow;
    /// <summary>
    /// The picture of an item, or the special picture shown in place of a reference.
    /// </summary>
    public ItemView itemView;
    /// <summary>
    /// The picture of any other reference (currency, money, box, hero pack) on its rarity's
    /// background.
    /// </summary>
    public SimpleSprite image;
    public PackedSprite background;

    private ReferenceItem _reference;
    private bool _selected = true;

    /// <summary>
    /// The reference shown, or null for money and special content.
    /// </summary>
    public ReferenceItem reference
    {
        get { return _reference; }
    }

    public bool selected
    {
        get { return _selected; }
        set
        {
            UnityUtils.SetVisible(frame, value);
            _selected = value;
        }
    }

    public static ReferenceView Create(Transform parent = null)
    {
        return AssetBundlesUtils.LoadAndInstantiateUIPrefab<ReferenceView>(parent);
    }

    public static ReferenceView Create(ReferenceItem reference, Transform parent = null)
    {
        ReferenceView view = Create(parent);
        view.SetReference(reference);
        return view;
    }

    public static ReferenceView CreateItem(IItemRef itemRef, Transform parent)
    {
        ReferenceView view = Create(parent);
        view.SetItem(itemRef);
        return view;
    }

    public static ReferenceView CreateItem(IItemRef itemRef, CoreContext core)
    {
        return CreateItem(itemRef, null, core);
    }

    public static ReferenceView CreateItem(IItemRef itemRef, Transform parent, CoreContext core)
    {
        ReferenceView view = Create(parent);
        view.ShowItem(itemRef, core.app.uiCtx);
        return view;
    }

    public static ReferenceView CreateCurrency(PlayerData.Currency currency)
    {
        ReferenceView view = Create();
        view.SetReference(Reference.Get<BaseCurrencyRef>(currency.refId), currency.amount);
        return view;
    }

    public static ReferenceView CreateMoney(bool hard, int amount, Transform parent = null)
    {
        ReferenceView view = Create(parent);
        view.SetMoney(hard, amount);
        return view;
    }

    /// <summary>
    /// The tile of a daily bonus: money, a box (the random box shows "box_2"), a currency
    /// element with its amount, a hero pack or an item.
    /// </summary>
    public static ReferenceView CreateReward(DailyBonusReward reward, Transform parent)
    {
        switch (reward.type)
        {
            case DailyBonusReward.Type.SoftCurrency:
            case DailyBonusReward.Type.HardCurrency:
                return CreateMoney(reward.type == DailyBonusReward.Type.HardCurrency, reward.amount, parent);
            case DailyBonusReward.Type.MysteryBox:
                return Create(Reference.Find<BoxRef>(reward.id), parent);
            case DailyBonusReward.Type.RandomMysteryBox:
                return Create(Reference.Get<BoxRef>("box_2"), parent);
            case DailyBonusReward.Type.Element:
                ReferenceView view = Create(parent);
                view.SetReference(Reference.Find<BaseCurrencyRef>(reward.id), reward.amount);
                return view;
            case DailyBonusReward.Type.HeroPack:
                return Create(Reference.Find<HeroPackRef>(reward.id), parent);
            default:
                return CreateItem(Reference.FindIItemRef(reward.id), parent);
        }
    }

    public void SetReference(ReferenceItem reference)
    {
        SetReference(reference, 0);
    }

    /// <summary>
    /// An item shows its picture; a currency, box or hero pack its own, on its rarity's colour. An
    /// amount above 0 shows in the counter.
    /// </summary>
    public void SetReference(ReferenceItem reference, int amount)
    {
        if (reference is IItemRef)
        {
            SetItem(reference as IItemRef);
        }
        else
        {
            _reference = reference;
            if (reference is BaseCurrencyRef)
            {
                BaseCurrencyRef currency = reference as BaseCurrencyRef;
                ShowPicture("Currency/" + currency.texture, currency.GetRarityIdx());
            }
            else if (reference is HeroPackRef)
            {
                ShowPicture("Heroes/" + Reference.Get<ClassHeroRef>((reference as HeroPackRef).heroRef).texturePortrait + "Std", (int)ItemRarity.RARITY_1);
            }
            else
            {
                ShowPicture("Boxes/" + reference.id, (int)ItemRarity.RARITY_1);
            }
        }
        SetCounter(amount);
    }

    public void SetItem(IItemRef itemRef)
    {
        ShowItem(itemRef, App.Instance().uiCtx);
        SetCounter(0);
    }

    /// <summary>
    /// Gems or coins, as the loot shows them, with the amount in the counter.
    /// </summary>
    public void SetMoney(bool hard, int amount)
    {
        _reference = null;
        ShowPicture(hard ? "Currency/HC" : "Currency/coins_icon", hard ? 2 : 0);
        SetCounter(amount);
    }

    public void SetRarity(ItemRarity rarity)
    {
        Color colour = App.Conf().shopConfig.rarityItemsColours[(int)rarity];
        background.Color = colour;
        itemView.background.Color = colour;
    }

    public void SetSpecialContent(ItemView.SpecialContent content)
    {
        _reference = null;
        UnityUtils.SetVisible(image.gameObject, false);
        UnityUtils.SetVisible(itemView.gameObject, true);
        itemView.SetSpecialContent(content);
        SetCounter(0);
    }

    private void ShowItem(IItemRef itemRef, UIContext uiContext)
    {
        _reference = itemRef as ReferenceItem;
        UnityUtils.SetVisible(image.gameObject, false);
        UnityUtils.SetVisible(itemView.gameObject, true);
        itemView.SetIItemRef(itemRef, uiContext);
    }

    private void ShowPicture(string textureName, int rarity)
    {
        UnityUtils.SetVisible(itemView.gameObject, false);
        UnityUtils.SetVisible(image.gameObject, true);
        image.SetTexture(AssetBundlesUtils.CheckLoadAndInstantiateTexture(App.uiTexturesPath + textureName));
        image.SetUVs(new Rect(0f, 0f, 1f, 1f));
        background.Color = App.Conf().shopConfig.rarityItemsColours[rarity];
    }

    /// <summary>
    /// The counter shows an amount above 0 and hides otherwise.
    /// </summary>
    private void SetCounter(int amount)
    {
        bool shown = amount > 0;
        UnityUtils.SetVisible(counterText.gameObject, shown);
        UnityUtils.SetVisible(counterTextShadow.gameObject, shown);
        counterText.Text = amount.ToString();
        counterTextShadow.Text = amount.ToString();
    }

    void Awake()
    {
        if (button != null)
        {
            button.OnButtonPressed += Handle_ButtonPressed;
        }
    }

    private void Handle_ButtonPressed()
    {
        LangUtils.InvokeEvent(OnItemPressed, this);
    }
}
