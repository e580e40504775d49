using UnityEngine;
using Zenmetor.Advertising.GooglePlayGift;

/// <summary>
/// Top bar button of the device's gifting service: the top bar shows it on the map while the
/// service can give gifts; a tap opens the service's gift offer, and the top bar's counters are
/// brought up to date with what it gave.
/// </summary>
public class AndroidGiftingButton : MonoBehaviour
{
    public ButtonProcessor button;

    private App _app;
    private TopBar _topBar;

    public void Init(App app)
    {
        _app = app;
        button.OnButtonPressed += Handle_ButtonPressed;
    }

    /// <summary>
    /// The top bar the button sits in.
    /// </summary>
    public void SetParentTransform(Transform parent)
    {
        _topBar = parent.GetComponent<TopBar>();
    }

    private void Handle_ButtonPressed()
    {
        if (_app.CheckInternetConnection(true))
        {
            Gifting.ShowGiftOffer();
            _topBar.UpdateContent(_app.coreCtx);
        }
    }
}
