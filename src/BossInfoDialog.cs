/*
 * Shows a boss card for a mission: a portrait loaded from asset bundles, with the title and
 * description of the mission's first battle. The modal overlay stays hidden during the intro and
 * appears when it finishes. Closing hides the overlay again, plays the intro backwards and runs
 * the base close at the end.
 */
using Logic;
using Zenmetor.Localization;
using AssetBundles;
using UnityEngine;

public class BossInfoDialog : AbstractClosableButtonsDialog
{
    public SpriteText title;
    public SpriteText description;
    public SimpleSprite portrait;
    public UnityEngine.GameObject modalOverlay;
    public UIAnimationCurves startAnimation;

    protected override string GetPrefabName()
    {
        return "BossInfoDialog";
    }

    public static BossInfoDialog ShowDialog(App app, Mission mission)
    {
        BossInfoDialog ret = ShowDialog(app, "BossInfoDialog") as BossInfoDialog;
        ret.Initialize(mission);
        return ret;
    }

    private void Initialize(Mission mission)
    {
        // The path combines the textures root, the UIBosses folder and the mission's rightImage
        // name.
        string image = App.texturesPath + "UIBosses/" + mission.reference.rightImage;
        Texture2D texture = AssetBundlesUtils.LoadTexture(image) as Texture2D;

        portrait.SetTexture(texture);
        // UVs cover the whole texture, from (0,0) to (1,1).
        portrait.SetUVs(new UnityEngine.Rect(0, 0, 1, 1));

        // Only battle 0 supplies the text.
        BattleRef reference = mission.Battles(0);
        title.Text = reference.title;
        UnityUtils.Scale(title);

        description.Text = reference.description;
        UnityUtils.Scale(description);

        UnityUtils.SetVisible(modalOverlay, false);

        startAnimation.CollectElements();
        startAnimation.Play();
        startAnimation.OnFinish += delegate
        {
            UnityUtils.SetVisible(modalOverlay, true);
        };
    }

    /// <summary>
    /// The base close is deferred to the end of the reverse animation.
    /// </summary>
    public override void CloseDialog()
    {   
        UnityUtils.SetVisible(modalOverlay, false);
        startAnimation.Play(-1);
        startAnimation.OnFinish += base.CloseDialog;
    }
}
