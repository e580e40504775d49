using UnityEngine;

/// <summary>
/// Top bar button of the device's game service sign-in.
/// </summary>
public class AndroidGPGSSignIn : MonoBehaviour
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
