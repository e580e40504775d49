/*
 * Lays out the loading splash for the current screen, shows the tip and images chosen by
 * LoadingSplashRotator, and gives Loader a progress meter to drive. Start keeps the object across
 * scene loads, sizes the background, sets the tip width and text, and loads the textures. It also
 * moves the hero and the splash anchor by amounts that grow with screen width.
 */
using UnityEngine;

public class LoadingGUI : MonoBehaviour
{
    const float FORMAT43_WIDTH = 1706.7f;
    const float WIDECONFIG_DELTA_WIDTH = 568.90015f;
    const float SCREEN_SIZE_INCREASE = 208f;
    const float TIP_TEXT_MARGIN = 200f;
    const float HERO_OFFSET_X = 47f;
    const float BACKGROUND_OFFSET_X = -210f;

	public UIProgressBar meter;
	public SpriteText tipText;
	public SpriteText blackTipText;
	public SimpleSprite splashImage;
    public SimpleSprite heroImage;
    public SlicedSprite background;
    public Transform splashAnchor;

    // Use this for initialization
    void Start ()
	{
        DontDestroyOnLoad(this.gameObject);
        
        var screenWidth = UIScreen.GetEZWidth();
        var screenHeight = UIScreen.GetEZHeight();
        // Share of extra width: 0 at width 1706.7 and 1 at 2275.6 (1706.7 + 568.9). Vector3.Lerp
        // below clamps it to 0..1, but the tip width uses it unclamped. Example: at progress 1,
        // maxWidth is the screen width minus 400.
        var progress = (screenWidth - FORMAT43_WIDTH) / WIDECONFIG_DELTA_WIDTH;

        background.SetSize(screenHeight + SCREEN_SIZE_INCREASE, screenWidth + SCREEN_SIZE_INCREASE);

        tipText.maxWidth = screenWidth - (1f + progress) * TIP_TEXT_MARGIN;
        tipText.Text = LoadingSplashRotator.currentTip.tipText;
        
        blackTipText.maxWidth = tipText.maxWidth;
        blackTipText.Text = tipText.Text;
        
        
		SetTexture(splashImage, "Splashes/" + LoadingSplashRotator.currentSplash.textureName);
        SetTexture(heroImage, "Heroes/" + LoadingSplashRotator.currentTip.splashHero);

        // move hero to right and splash to left depending on progress
        var heroPos = this.heroImage.transform.localPosition;
        // At progress 1 the hero moves 47 units right; at 0 it stays where it is.
        this.heroImage.transform.localPosition = Vector3.Lerp(heroPos, new Vector3(heroPos.x + HERO_OFFSET_X, heroPos.y, heroPos.z), progress);
        
        var splashPos = this.splashAnchor.localPosition;
        this.splashAnchor.localPosition = Vector3.Lerp(splashPos, new Vector3(splashPos.x + BACKGROUND_OFFSET_X, splashPos.y, splashPos.z), progress);
        
		meter.Value = 0;
	}

    void SetTexture(SimpleSprite sprite, string name)
    {
        Texture2D tex = AssetBundlesUtils.CheckLoadAndInstantiateTexture( App.uiTexturesPath + name );
        
        // When the texture is missing, the sprite keeps its existing image and UVs.
        if (tex != null)
        {
            sprite.SetTexture(tex);
            sprite.SetUVs( new Rect(0,0,1,1) );
        }
    }

    public void SetLoadingProgress( float progress )
    {
        // Assigns only when the value changes, so unchanged progress does not touch the meter each
        // frame.
        if (meter.Value != progress)
            meter.Value = progress;
    }
}
