/*
 * Presents a single event reward on a reference plate. ShowDialog opens the dialog and hands the
 * reward to Initialize, which only passes it on to rewardPlate. The exit path plays the out
 * animation over both curve sets and closes the dialog from the completion callback.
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

public class EventRewardDialog : AbstractClosableButtonsDialog
{
	public UIAnimationCurves CurvesBackgroundIn;
	public UIAnimationCurves CurvesContentIn;

	public ReferencePlate rewardPlate;

	/// <summary>
	/// Returns nothing, so callers never hold the instance; the reward is shown as soon as the call
	/// returns.
	/// </summary>
	public static void ShowDialog(App app, EventRewardRef reward)
	{
		EventRewardDialog dlg = AbstractDialog.ShowDialog(app, "EventRewardDialog") as EventRewardDialog;
		dlg.Initialize(reward);
	}
	
	protected override string GetPrefabName()
	{
		return "DailyBonusRewardDialog";
	}
	
	private void Initialize(EventRewardRef reward)
	{
		rewardPlate.SetReference(reward);
	}
	
	private void OnShowButtonPressed()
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
		// CloseDialog runs inside the callback, so the plate stays on screen until the out
		// animation completes.
		UIActionUtils.StartDialogAnimationOut(CurvesBackgroundIn, CurvesContentIn, () =>
		{
		        CloseDialog();
		});
	}
	#endregion
}
