/*
 * Wires the close button so a press closes the dialog and then raises OnCloseButtonPressed.
 * Subclasses that override Awake must call base.Awake to keep this hookup.
 */
using System;
using UnityEngine;

/// <summary>
/// Abstract dialog for control all closable buttons.
/// </summary>
public abstract class AbstractClosableButtonsDialog : AbstractButtonsDialog
{
    public ButtonProcessor closeButton;

    public System.Action OnCloseButtonPressed;

    protected virtual void Awake()
    {
        closeButton.OnButtonPressed += Handle_CloseButton;
    }

    protected virtual void Handle_CloseButton()
    {
        CloseDialog();

        // Raised after CloseDialog, so listeners run once the dialog is already closed.
        LangUtils.InvokeEvent(OnCloseButtonPressed);
    }
}
