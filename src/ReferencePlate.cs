using UnityEngine;

/// <summary>
/// Larger preview plate of one reference: its picture, name and amount.
/// </summary>
public class ReferencePlate : MonoBehaviour
{
    public void SetReference(ReferenceItem reference)
    {
        throw new System.NotImplementedException();
    }

    public void SetReference(ReferenceItem reference, int amount)
    {
        throw new System.NotImplementedException();
    }
}
