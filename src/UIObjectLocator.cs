using UnityEngine;

/// <summary>
/// Part of the map camera that places UI objects over map objects.
/// </summary>
public class UIObjectLocator : MonoBehaviour
{
    public void Init(App app)
    {
        throw new System.NotImplementedException();
    }
}
