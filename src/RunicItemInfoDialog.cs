/*
 * Shows an explanatory dialog built from configured reference data: runic item views at several
 * rarities, two fuse items and two currencies. ShowDialog instantiates the prefab and calls
 * Initialize, which fills the placeholders and plays the start animation. The modal overlay stays
 * visible until that animation finishes. CloseDialog shows the overlay again, plays the same
 * animation backwards and runs the base close only when it ends.
 */
using UnityEngine;


/**
 * RunicItemInfoDialog
 */
public class RunicItemInfoDialog : AbstractClosableButtonsDialog
{
	public UIAnimationCurves startAnimation;
	public GameObject modalOverlay;

	public Transform hint1Placeholder1;
    public Transform hint1Placeholder2;
    public Transform hint1Placeholder3;
    public Transform hint1Placeholder4;

	public ReferenceView hint2RefView1;
	public ReferenceView hint2RefView2;
	public ReferenceView hint2RefView3;

    public ReferenceView hint3RefView1;
    public Transform hint3Placeholder1;
    public Transform hint3Placeholder2;

    protected override string GetPrefabName()
    {
        return "RunicItemInfoDialog";
    }

    public static RunicItemInfoDialog ShowDialog(App app)
    {
        var dialog = AbstractDialog.ShowDialog(app, "RunicItemInfoDialog") as RunicItemInfoDialog;
        dialog.Initialize();

        return dialog;
    }

    /// <summary>
    /// Builds a temporary runic item at upgrade 0 from the given reference and rarity so the view
    /// can render that rarity. The view is created under the placeholder and its transform is
    /// reset.
    /// </summary>
    private void AddRunicItemView(RunicRef runicRef, ItemRarity rarity, Transform parent)
    {
        RunicItemView runicItemView = AssetBundlesUtils.LoadAndInstantiateUIPrefab<RunicItemView>(parent);
        UnityUtils.ResetTransform(runicItemView.transform);
        var profile = new MetaRunicItem.Profile();
       
        profile.runicItem = new RunicItem()
        {
            refId = runicRef.id,
            rarity = (int)rarity,
            upgrade = 0
        };
        runicItemView.SetItem(new MetaRunicItem(profile, _app.coreCtx));
    }
	
	/// <summary>
	/// The same runic reference appears at rarities 2 to 5 in the first hint and at rarities 1 and
	/// 2 in the third. The fuse items come from configured ids, and the currencies are looked up by
	/// fixed ids.
	/// </summary>
	private void Initialize()
	{
		UnityUtils.SetVisible(modalOverlay, true);

        RunicRef runicRef = Reference.Get<RunicRef>(_app.conf.features.runicItem.runicItemForInfoId);
		AddRunicItemView(runicRef, ItemRarity.RARITY_2, hint1Placeholder1);
        AddRunicItemView(runicRef, ItemRarity.RARITY_3, hint1Placeholder2);
        AddRunicItemView(runicRef, ItemRarity.RARITY_4, hint1Placeholder3);
        AddRunicItemView(runicRef, ItemRarity.RARITY_5, hint1Placeholder4);

		hint2RefView1.SetReference(Reference.Get<ItemRef>(_app.conf.features.runicItem.itemForInfoFuseId1));
		hint2RefView2.SetReference(Reference.Get<ItemRef>(_app.conf.features.runicItem.itemForInfoFuseId2));
        hint2RefView3.SetReference(Reference.Get<BaseCurrencyRef>("currency_rune"));

        hint3RefView1.SetReference(Reference.Get<BaseCurrencyRef>("currency_evolution"));
        AddRunicItemView(runicRef, ItemRarity.RARITY_1, hint3Placeholder1);
        AddRunicItemView(runicRef, ItemRarity.RARITY_2, hint3Placeholder2);

        
        startAnimation.CollectElements();
		startAnimation.Play();
		startAnimation.OnFinish += () => {
			UnityUtils.SetVisible(modalOverlay, false);
		};
	}

	/// <summary>
	/// Playing with -1 runs the start animation in reverse. The base close waits for OnFinish, so
	/// the dialog disappears only after the animation has played out.
	/// </summary>
	public override void CloseDialog()
	{
		UnityUtils.SetVisible(modalOverlay, true);

		startAnimation.Play(-1);
		startAnimation.OnFinish += base.CloseDialog;
	}
}
