using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Abstract dialog with buttons: each of its DialogButtons reports its id to OnButtonPressed,
/// which by default closes the dialog and then raises ButtonPressed with the id. The buttons are
/// the ones put in the list (by the prefab or by the code that builds the dialog), or else the
/// DialogButtons under the dialog.
/// </summary>
public abstract class AbstractButtonsDialog : AbstractDialog
{
    /// <summary>
    /// Occurs with the id of the pressed button.
    /// </summary>
    public Action<string> ButtonPressed;

    public List<DialogButton> buttons = new List<DialogButton>();

    private readonly List<DialogButton> _subscribed = new List<DialogButton>();

    /// <summary>
    /// The dialog's button with this id, or null.
    /// </summary>
    public DialogButton GetButton(string buttonID)
    {
        SubscribeButtons();
        return buttons.Find(b => b != null && b.buttonID == buttonID);
    }

    /// <summary>
    /// Gives the buttons, in the order of the data, the handlers of the data.
    /// </summary>
    protected void Initialize(List<DialogButtonData> buttonsData)
    {
        SubscribeButtons();
        for (int i = 0; i < buttonsData.Count && i < buttons.Count; i++)
        {
            buttons[i].buttonHandler = buttonsData[i].buttonHandler;
        }
    }

    protected virtual void Start()
    {
        SubscribeButtons();
    }

    /// <summary>
    /// Closes the dialog before raising the event, so handlers see it already closed.
    /// </summary>
    protected virtual void OnButtonPressed(string buttonID)
    {
        CloseDialog();
        LangUtils.InvokeEvent(ButtonPressed, buttonID);
    }

    private void SubscribeButtons()
    {
        if (buttons.Count == 0)
        {
            buttons.AddRange(GetComponentsInChildren<DialogButton>());
        }
        foreach (DialogButton button in buttons)
        {
            if (button != null && !_subscribed.Contains(button))
            {
                _subscribed.Add(button);
                button.ButtonPressed += OnButtonPressed;
            }
        }
    }
}
