using UnityEngine;

/// <summary>
/// Full-height portrait of a hero class on the heroes grid; its frame shows whether it is
/// selected, and it flashes when tapped.
/// </summary>
public class HeroFullPortrait : MonoBehaviour
{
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

    public void SetContent(ClassHeroRef heroRef)
    {
        throw new System.NotImplementedException();
    }

    public void Flash()
    {
        throw new System.NotImplementedException();
    }
}
