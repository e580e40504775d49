/*
 * A tip panel that slides onto and off the screen. SetBehaviour must run first: it parks the panel
 * just outside the top or bottom of a 1280-unit-high screen and sets the roller's distance and
 * time. Show and Hide start rolls only when no roll is running, and the roller's completion
 * callbacks update _showingNow and _rollingNow and raise OnShowFinish or OnHideFinish.
 */
using UnityEngine;

public class TipWindow : MonoBehaviour 
{
	public enum Align
	{
		TOP,
		BOTTOM
	}
	
	private const float _screenHeight = 1280f;
	private const float _hideShift = 380;
	
	public SpriteText titleText;
	public SpriteText descriptionText;
	public SpriteText tapToContinueLabel;
	public GameObject portrait;
    public ButtonProcessor continueButton;
	public SimpleSprite portraitSprite;
	public UIPanelRoller panel;
	public SlicedSprite background;

	private bool _rollingNow;
	private bool _showingNow;
	
	private float _height
	{
		get{ return background.height; }
	}
	
	public bool shown
	{
		get{ return _showingNow; }
	}
	
	public event System.Action OnHideFinish;
    public event System.Action OnShowFinish;
    public event System.Action TapToContinuePressed;
	
	//------------------------------------------------------
    public void SetBehaviour(Align align, bool enableTapToContinue, float _rollTime)
    {
        if (enableTapToContinue)
        {
            // With tap-to-continue enabled, the button's presses are forwarded through
            // TapToContinuePressed.
            continueButton.OnButtonPressed += ContinueButtnTap_Handler;
        }
        else
        {
            // Otherwise the continue button is collapsed to zero scale, not deactivated, and its
            // label is hidden.
            continueButton.transform.localScale = new Vector3(0, 0, 0);
            UnityUtils.SetVisible(tapToContinueLabel.gameObject, false);
        }
        
        switch (align)
        {
            case Align.TOP:
                // For example, a 200-high background gives y = 640 + 100 = 740, which puts the
                // panel's lower edge at the screen top when the pivot is centred. BOTTOM mirrors
                // this to -740.
                panel.transform.localPosition = new Vector3(0f, _screenHeight / 2f + _height / 2f, 0f);
                panel.placement = UIPanelRoller.Placement.ScreenTop;
                break;
            case Align.BOTTOM:
                panel.transform.localPosition = new Vector3(0f, -_screenHeight / 2f - _height / 2f, 0f);
                panel.placement = UIPanelRoller.Placement.ScreenBottom;
                break;
        }
        panel.rollDistance = _hideShift;
        panel.rollTime = _rollTime;
    }
	
	public void SetContent(string title, string description, string portraitTexturePath)
	{
		titleText.Text = title;
		descriptionText.Text = description;
		
		if(portrait != null)
		{
			// An empty path hides the portrait, while a null path fails this test and goes on to
			// loading.
			if(portraitTexturePath == string.Empty)
			{
				UnityUtils.SetVisible(portrait, false);
			}
			else
			{
                portraitSprite.SetTexture(AssetBundlesUtils.CheckLoadAndInstantiateTexture(portraitTexturePath));
				// The loaded texture is mapped whole onto the sprite.
				portraitSprite.SetUVs(new Rect(0, 0, 1, 1));
			}
		}
	}
	
	public void Hide()
	{
		// Hiding is ignored while hidden or while a roll is in progress, so rolls never overlap.
		if(!_showingNow || _rollingNow)
			return;
		
		_rollingNow = true;
		panel.RollOff(HidingFinish_Handler);
	}
	
	public void Show()
	{
		// Showing follows the same rule: it is ignored while shown or while rolling.
		if(_showingNow || _rollingNow)
			return;
		
		_rollingNow = true;
	    panel.RollOn(ShowingFinish_Handler);
	}

	private void HidingFinish_Handler()
	{
		_showingNow = false;
		_rollingNow = false;
		
		LangUtils.InvokeEvent(OnHideFinish);
	}
	
	private void ShowingFinish_Handler()
	{
		_showingNow = true;
		_rollingNow = false;
		
		LangUtils.InvokeEvent(OnShowFinish);
	}
	
	private void ContinueButtnTap_Handler()
	{
		if(!_showingNow || !_rollingNow)
		    LangUtils.InvokeEvent(TapToContinuePressed);
	}
}
