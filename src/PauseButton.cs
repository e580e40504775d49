using UnityEngine;

/// <summary>
/// Pause button of the combat screen. The pause menu opens only while no dialog is queued, so the
/// button shows itself disabled meanwhile.
/// </summary>
public class PauseButton : MonoBehaviour
{
    private App _app;
    private ButtonProcessor _button;

    public void Initialize(App app)
    {
        _app = app;
        _button = GetComponentInChildren<ButtonProcessor>();
    }

    void Update()
    {
        if (null == _app)
        {
            return;
        }

        if (_app.dialogsQueue.IsEmpty())
        {
            _button.SetEnabled();
        }
        else
        {
            _button.SetDisabled();
        }
    }
}
