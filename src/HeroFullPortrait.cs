using UnityEngine;

/// <summary>
/// Full-height portrait of a hero class on the heroes grid; its frame shows whether it is
/// selected, and it flashes when tapped.
/// </summary>
public class HeroFullPortrait : MonoBehaviour
{
    public SimpleSprite portrait;
    public GameObject frame;

    private TintColorFlash _flash = new TintColorFlash();

    private bool _selected = true;

    public bool selected
    {
        get { return _selected; }
        set
        {
            UnityUtils.SetVisible(frame, value);
            _selected = value;
        }
    }

    /// <summary>
    /// Shows the hero class (null shows the empty cell's portrait): the class's full portrait
    /// texture, "<portrait>Full", or "EmptyFull", stretched over the whole sprite.
    /// </summary>
    public void SetContent(ClassHeroRef heroRef)
    {
        string textureName = heroRef == null ? "Empty" : heroRef.texturePortrait;
        textureName = App.uiTexturesPath + "Heroes/" + textureName + "Full";
        portrait.SetTexture(AssetBundlesUtils.CheckLoadAndInstantiateTexture(textureName));
        portrait.SetUVs(new Rect(0, 0, 1, 1));
    }

    public void Flash()
    {
        _flash.Start(App.Instance(), portrait.gameObject);
    }

    void Update()
    {
        _flash.Update();
    }
}
