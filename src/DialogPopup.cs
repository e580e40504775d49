/*
 * Creates a popup from a Resources prefab, points its screen placement at the camera on the object
 * named UICamera, and attaches this component. Awake sorts the child UIButtons by object name into
 * right, left and close buttons, and Button maps a DialogPopupButton value to one of them.
 */
using UnityEngine;

public class DialogPopup : MonoBehaviour
{
    private GameObject _leftButton;
    private GameObject _rightButton;
    private GameObject _closeButton;

    public static DialogPopup Create()
    {
        // Resources.Load returns an Object, so the instance is cast to GameObject.
        GameObject dialogGo = Instantiate(Resources.Load("UI/menu/DialogPopup")) as GameObject;

        EZScreenPlacement ezsp = dialogGo.GetComponent<EZScreenPlacement>();
        ezsp.RenderCamera = GameObject.Find("UICamera").GetComponent<Camera>();

        // Awake runs when the component is added, so the buttons are sorted before Create returns.
        return dialogGo.AddComponent<DialogPopup>();
    }

    void Awake()
    {
        UIButton[] buttons = GetComponentsInChildren<UIButton>();
        foreach (UIButton button in buttons)
        {
            if ("RightButton" == button.gameObject.name)
            {
                _rightButton = button.gameObject;
            }else if ("LeftButton" == button.gameObject.name)
            {
                _leftButton = button.gameObject;
            }else
            {
                // Any button not named RightButton or LeftButton becomes the close button. With
                // several such buttons, the last one found wins.
                _closeButton = button.gameObject;
            }
        }
    }

    private GameObject Button(DialogPopupButton type)
    {
        switch (type)
        {
            case DialogPopupButton.Left:
                return _leftButton;
            case DialogPopupButton.Right:
                return _rightButton;
            // Any value other than Left or Right maps to the close button.
            default:
                return _closeButton;
        }
    }

    public void InitButton<T>(DialogPopupButton type, string text)
        where T : UIButtonController
    {
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
