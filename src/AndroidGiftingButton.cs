using UnityEngine;

/// <summary>
/// Top bar button of the device's gifting service.
/// </summary>
public class AndroidGiftingButton : MonoBehaviour
{
    public void Init(App app)
    {
        throw new System.NotImplementedException();
    }

    public void SetParentTransform(Transform parent)
    {
        throw new System.NotImplementedException();
    }
}
