/*
 * Describes a dialog button as data and wires a clickable button to callbacks. DialogButtonData
 * bundles an id, a title, a colour, a size and an optional handler. In Awake, DialogButton finds
 * its title text and subscribes to its ButtonProcessor. On each press it raises ButtonPressed with
 * its id and then calls buttonHandler.
 */
using System;
using UnityEngine;

/// <summary>
/// Only buttonHandler can be changed after construction; the other fields are readonly. The two
/// shorter constructors default to GREEN and small, and only the three-argument one sets a handler.
/// </summary>
public struct DialogButtonData
{
    public readonly string buttonID;
    public readonly string buttonTitle;
    public readonly CustomButton.Colour buttonColour;
    public readonly CustomButton.Size buttonSize;
    public Action buttonHandler;

    public DialogButtonData(string id, string localizedTitle, CustomButton.Colour colour, CustomButton.Size size)
    {
        this.buttonID = id;
        this.buttonTitle = localizedTitle;
        this.buttonColour = colour;
        this.buttonSize = size;
        this.buttonHandler = null;
    }

    public DialogButtonData(string id, string title)
    {
        this.buttonID = id;
        this.buttonTitle = title;
        this.buttonColour = CustomButton.Colour.GREEN;
        this.buttonSize = CustomButton.Size.small;
        this.buttonHandler = null;
    }

	public DialogButtonData(string id, string title, Action buttonHandler)
	{
        this.buttonID = id;
        this.buttonTitle = title;
        this.buttonColour = CustomButton.Colour.GREEN;
        this.buttonSize = CustomButton.Size.small;
        this.buttonHandler = buttonHandler;
	}
}

[RequireComponent(typeof(ButtonProcessor))]
public class DialogButton : MonoBehaviour
{
    public string buttonID = string.Empty;
    public Action buttonHandler;

    /// <summary>
    /// Reads and writes the first SpriteText found under the button. Without one, or before Awake,
    /// get returns an empty string and set does nothing.
    /// </summary>
    public string buttonTitle
    {
        get
        {
            if (_titleSprite != null)
            {
                return _titleSprite.Text;
            }
            return string.Empty;
        }
        set
        {
            if (_titleSprite != null)
            {
                _titleSprite.Text = value;
            }
        }
    }

    // events
	public event Action<string> ButtonPressed;

    // private variables
	private SpriteText _titleSprite = null;
    private ButtonProcessor _buttonProcessor = null;

    // getters
    public ButtonProcessor buttonProcessor
    {
        get
        {
            return _buttonProcessor;
        }
    }

    void Awake()
    {
        // GetComponentInChildren also checks this object itself and takes the first match if there
        // are several.
        _titleSprite = this.gameObject.GetComponentInChildren<SpriteText>();

        _buttonProcessor = GetComponent<ButtonProcessor>();
        // Presses reach this script only through this subscription, which is made in Awake.
        _buttonProcessor.OnButtonPressed += UsualButtonPress;
    }

    // listeners
    private void UsualButtonPress()
    {
		// ButtonPressed with the id runs first and buttonHandler runs second; both go through
		// LangUtils.InvokeEvent.
		LangUtils.InvokeEvent(ButtonPressed, buttonID);
        if (buttonHandler != null)
        {
            LangUtils.InvokeEvent(buttonHandler);
        }
    }
}
