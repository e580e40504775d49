/*
 * Base component that, in Start, hooks its overridable OnButtonPressed handler to the UIButton on
 * the same GameObject, so subclasses only override the handler.
 */
using UnityEngine;

public class UIButtonController : MonoBehaviour
{

	public delegate void Delegate ();

    private UIButton _uiButton = null;
    protected Transform _transform;

    public UIButton uiButton {
        // Looks the component up once and caches it; if none exists, the lookup repeats on each
        // access.
        get { return null == _uiButton ? _uiButton = gameObject.GetComponent<UIButton> () : _uiButton; }
    }

    private void Awake ()
    {
        _transform = transform;
    }

    protected virtual void OnButtonPressed (ref POINTER_INFO ptr)
    {
    }

    protected virtual void Update ()
    {
    }

    protected virtual void Start ()
    {
        uiButton.SetInputDelegate (OnButtonPressed);
    }
}
