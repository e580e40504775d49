/*
 * One row of the not-applicable-item dialog. Awake builds a portrait and a button under the
 * placeholders, SetContent decides whether the button hires or equips, and a press is forwarded to
 * whoever subscribed to OnBuyPressed or OnEquipPressed. SetContent relies on Awake having created
 * _portrait and _button.
 */
using System;
using UnityEngine;
using Zenmetor.Localization;

public class NotApplicableItemDialogItem : MonoBehaviour
{
    public Transform portraitPlaceholder;
    public Transform buttonPlaceholder;

    private CustomButton _button;
    private ReferenceView _portrait;
    
    public Action<NotApplicableItemDialogItem> OnBuyPressed;
    public Action<NotApplicableItemDialogItem> OnEquipPressed;

    private ClassHeroRef _classRef;
    private Hero _hero;

    public ClassHeroRef GetClassRef()
    {
        return _classRef;
    }

    public Hero GetHero()
    {
        return _hero;
    }

    public void Awake()
    {
        var port = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "ReferenceView");
        port.transform.parent = portraitPlaceholder;
        port.transform.localPosition = Vector3.zero;
        
        _portrait = port.GetComponent<ReferenceView>();
        
        _button = CustomButton.CreateButton(CustomButton.Size.small, CustomButton.Colour.GREEN, Strings.GetString("Hire"), "button");
        _button.transform.parent = buttonPlaceholder;
        _button.transform.localPosition = Vector3.zero;
        _button.OnButtonPressed += Handle_ButtonPressed;
    }

    void Handle_ButtonPressed()
    {
        // The id set in SetContent selects the event; before SetContent the id is "button", so a
        // press raises neither event.
        if (_button.id == "hire")
        {
            LangUtils.InvokeEvent(OnBuyPressed, this);
        }
        else if (_button.id == "equip")
        {
            LangUtils.InvokeEvent(OnEquipPressed, this);
        }
    }

    public void SetContent(ClassHeroRef classRef, Hero hero)
    {
        _portrait.SetReference(classRef);
        _classRef = classRef;
        
        if (hero== null)
        {
            _button.SetText(Strings.GetString("Hire"));
            _button.id = "hire";
        }
        else
        {
            _button.SetText(Strings.GetString("Equip"));
            _button.id = "equip";
            // Only equip rows keep a hero, so GetHero returns null for hire rows.
            _hero = hero;
        }
    }
}
