using UnityEngine;

/// <summary>
/// Top bar button of the device's game service sign-in: a tap opens the game services menu
/// (achievements, leaderboards) under the top bar, which signs the player in first.
/// </summary>
public class AndroidGPGSSignIn : MonoBehaviour
{
    public ButtonProcessor button;

    private App _app;
    private Transform _parentTransform;

    public void Init(App app)
    {
        _app = app;
        button.OnButtonPressed += Handle_ButtonPressed;
    }

    /// <summary>
    /// The transform the menu opens under.
    /// </summary>
    public void SetParentTransform(Transform parent)
    {
        _parentTransform = parent;
    }

    private void Handle_ButtonPressed()
    {
        AndroidGPGSDialog.ShowDialog(_app, _parentTransform);
    }
}
