using UnityEngine;

/// <summary>
/// Marks an object that lives through level loads; a restart destroys every Resident's object.
/// </summary>
public class Resident : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
