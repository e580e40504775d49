/*
 * Shows a fixed notice made of three localized strings and plays an entry animation over two curve
 * sets. ShowDialog creates the instance through AbstractDialog.ShowDialog and calls Initialize
 * right away, because Initialize fills the labels, wires both buttons and starts the animation.
 * The OK and close buttons behave the same way: each starts the exit animation, and the dialog
 * closes only from that animation's completion callback.
 */
using Zenmetor.CoreComponentsLib;
using Zenmetor.FPC;
using Zenmetor.INPUT;
using Zenmetor.Localization;
using Zenmetor.Localization.SecureStorage;
using Zenmetor.Plugins.AZenmetor;
using LitJson;
using UnityEngine;	
using Zenmetor.Plugins.AAds;
using Zenmetor.Plugins.ASocial;
using Zenmetor.UnityBuildSystem;

public class EventIsAbsentDialog : AbstractDialog
{
	public SpriteText TitleLabel;
	public TextScale titleLabelScale;

	public SpriteText MessageLabel;
	public TextScale messageLabelScale;
	
	public UIButton OkButton;
	
	public UIButton CloseButton;
	
	public UIAnimationCurves CurvesBackgroundIn;
	public UIAnimationCurves CurvesContentIn;
	
	public static EventIsAbsentDialog ShowDialog(App app)
	{
		// The as cast yields null when the created dialog is not an EventIsAbsentDialog, and the
		// Initialize call would then throw.
		EventIsAbsentDialog dlg = AbstractDialog.ShowDialog(app, "EventIsAbsentDialog") as EventIsAbsentDialog;
		dlg.Initialize();
		return dlg;
	}
	
	protected override string GetPrefabName()
	{
		return "EventIsAbsentDialog";
	}
	
	private void Initialize()
	{
		MessageLabel.Text = Strings.GetString("IDS_EVENT_IS_ABSENT_TEXT");
		TitleLabel.Text = Strings.GetString("IDS_EVENT_IS_ABSENT_TITLE");
		OkButton.Text = Strings.GetString("IDS_EVENT_IS_ABSENT_BTN_OK");
		// The scale components run after the texts are assigned, so they act on the localized
		// strings and not on the prefab's text.
		titleLabelScale.Scale();
		messageLabelScale.Scale();

		OkButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnOkButtonPressed;
		CloseButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnCloseButtonPressed;
	
		StartAnimationIn();
	}
	
	private void OnOkButtonPressed()
	{
		StartAnimationOut();
	}
	
	private void OnCloseButtonPressed()
	{
		StartAnimationOut();
	}
	
    #region animations
	private void StartAnimationIn()
	{
		UIActionUtils.StartDialogAnimationIn(CurvesBackgroundIn, CurvesContentIn);
	}
	
	private void StartAnimationOut()
	{
		// CloseDialog is deferred into the completion callback, so the dialog stays alive until
		// the out animation has finished.
		UIActionUtils.StartDialogAnimationOut(CurvesBackgroundIn, CurvesContentIn, () =>
		                                                       {
		                                                           CloseDialog();
		                                                       });
	}
    #endregion
}
