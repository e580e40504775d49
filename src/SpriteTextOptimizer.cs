/*
 * Calls ReorderZ once when the component starts.
 */
using UnityEngine;

public class SpriteTextOptimizer : MonoBehaviour
{
    void Start()
    {
        ReorderZ();
    }

    public void ReorderZ()
    {
    }
}
