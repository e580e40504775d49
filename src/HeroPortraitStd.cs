using UnityEngine;

/// <summary>
/// Square portrait of a hero class; its frame shows whether it is selected.
/// </summary>
public class HeroPortraitStd : MonoBehaviour
{
    public SimpleSprite portrait;
    public GameObject frame;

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
    /// Shows the hero class (null shows an empty portrait): the class's standard portrait texture,
    /// "<portrait>Std", or "NoneStd" for no hero, stretched over the whole sprite.
    /// </summary>
    public void SetContent(ClassHeroRef heroRef)
    {
        string textureName = heroRef == null ? "None" : heroRef.texturePortrait;
        textureName = App.uiTexturesPath + "Heroes/" + textureName + "Std";
        portrait.SetTexture(AssetBundlesUtils.CheckLoadAndInstantiateTexture(textureName));
        portrait.SetUVs(new Rect(0, 0, 1, 1));
    }
}
