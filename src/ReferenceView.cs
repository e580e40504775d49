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
        throw new System.NotImplementedException();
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
        throw new System.NotImplementedException();
    }

    public void SetReference(ReferenceItem reference, int amount)
    {
        throw new System.NotImplementedException();
    }

    public void SetItem(IItemRef itemRef)
    {
        throw new System.NotImplementedException();
    }

    public void SetMoney(bool hard, int amount)
    {
        throw new System.NotImplementedException();
    }

    public void SetRarity(ItemRarity rarity)
    {
        throw new System.NotImplementedException();
    }

    public void SetSpecialContent(ItemView.SpecialContent content)
    {
        throw new System.NotImplementedException();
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
