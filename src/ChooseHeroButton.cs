using UnityEngine;

/// <summary>
/// Heroes button of the shared screen background, with the list of the party's heroes to pick
/// the current one from.
/// </summary>
public class ChooseHeroButton : MonoBehaviour
{
    public void Init(App app, ShopConfig shopConfig)
    {
        throw new System.NotImplementedException();
    }

    public void RefreshHeroesList()
    {
        throw new System.NotImplementedException();
    }

    public void Shutdown()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Stops the heroes in the list from being picked.
    /// </summary>
    public void DisableAllItemsSelector()
    {
        throw new System.NotImplementedException();
    }

    public void EnableAllItemsSelector()
    {
        throw new System.NotImplementedException();
    }
}
