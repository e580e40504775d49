/*
 * Action that pauses the game by setting Time.timeScale to 0 and shows a standard dialog,
 * finishing when the dialog closes. Release sets the time scale back to 1. Up to two buttons are
 * built from the non-empty button names, each with localized text from Strings.GetString. The
 * cancel button is shown unless removeCancelButton is set.
 */
using System;
using System.Collections.Generic;

using Zenmetor.Localization;
using UnityEngine;

public class DungeonAction_ShowStandartDialogWnd : GameAction
{
	private string _title;
	private string _text;
	private string _firstButtonName;
	private string _secondButtonName;
	private bool _removeCancelButton;
	private DungeonContext _ctx;
	private System.Action _handlerButtonPressed;
	public DungeonAction_ShowStandartDialogWnd(DungeonContext ctx, string title, string text,
	                                           string firstButtonName, string secondButtonName, 
	                                           bool removeCancelButton, System.Action handlerButtonPressed)
	{
		_title = title;
		_text = text;
		_firstButtonName = firstButtonName;
		_secondButtonName = secondButtonName;
		_removeCancelButton = removeCancelButton;
		_handlerButtonPressed = handlerButtonPressed;
		_ctx = ctx;
	}

	public override void Start()
	{
		base.Start();
		Time.timeScale = 0;
		List<DialogButtonData> dialogButtonsData = new List<DialogButtonData>();
		// An empty name skips that button. A null name throws here, because Length is read
		// directly.
		if (this._firstButtonName.Length != 0)
		{
			dialogButtonsData.Add(new DialogButtonData(this._firstButtonName, Strings.GetString(this._firstButtonName)));
		}
		if (this._secondButtonName.Length != 0)
		{
			dialogButtonsData.Add(new DialogButtonData(this._secondButtonName, Strings.GetString(this._secondButtonName)));
		}
		StandardDialog dialog = StandardDialog.ShowDialog(_ctx.app, dialogButtonsData, this._title, this._text, !this._removeCancelButton);
		// Handle_CloseButton is attached before the caller's handler, so on a close the action's
		// Finish runs first and the caller's handler runs second.
		dialog.OnDialogClosed += Handle_CloseButton;
		dialog.OnDialogClosed += this._handlerButtonPressed;
	}
	
	private void Handle_CloseButton()
	{
		Finish();
	}
	protected override void Release()
	{
		Time.timeScale = 1;
		base.Release();
	}
}
