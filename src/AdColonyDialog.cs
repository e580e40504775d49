/*
 * Shows a gem-for-video offer with an intro animation, routes the tapjoy button to the Tapjoy
 * interface, and plays the animation backwards before the base close runs.
 */
using Zenmetor.Localization;

public class AdColonyDialog : AbstractClosableButtonsDialog
{
    public SpriteText gemsForVideoText;
    public UIAnimationCurves startAnimation;

    protected override string GetPrefabName()
    {
        return "AdColonyDialog";
    }

    public static AdColonyDialog ShowDialog(App app)
    {
        AdColonyDialog ret = ShowDialog(app, "AdColonyDialog") as AdColonyDialog;
        // The gem count shown is fixed at 1 here.
        ret.Initialize(1);
        return ret;
    }

    void Initialize(int gemsForVideo)
    {
        gemsForVideoText.Text = gemsForVideo.ToString();
        startAnimation.CollectElements();
        startAnimation.SetRelativeTime(0.0f);
        startAnimation.Play();
    }

    protected override void OnButtonPressed(string buttonID)
    {
        // ButtonPressed is raised for every button id before the local handling below.
        LangUtils.InvokeEvent(ButtonPressed, buttonID);
        if(buttonID == "video")
        {
        }
        else if(buttonID == "tapjoy")
        {
            TapjoyHandler.OpenTapjoyInterface(_app);
            CloseDialog();
        }
    }

    /// <summary>
    /// The dialog stays on screen while the reverse animation plays; the base close runs from
    /// OnFinish.
    /// </summary>
    public override void CloseDialog()
    {         
        startAnimation.Play(-1);
        startAnimation.OnFinish += base.CloseDialog;
    }
}
