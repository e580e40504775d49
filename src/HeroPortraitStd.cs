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
    /// Shows the hero class (null shows an empty portrait).
    /// </summary>
    public void SetContent(ClassHeroRef heroRef)
    {
        throw new System.NotImplementedException();
    }
}
