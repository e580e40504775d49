using UnityEngine;

/// <summary>
/// Base of the map's fog of war, found in the map scene. Circles posted around a position reveal
/// the map (bounded: within the map); the mask form marks places that stay revealed. Its state is
/// saved as bytes.
/// </summary>
public abstract class FogOfWarBase : MonoBehaviour
{
    public abstract void PostCircleBounded(Vector3 position, float radius);

    public abstract void PostMaskCircleBounded(Vector3 position, float radius);

    public abstract byte[] Serialize();

    public abstract void Deserialize(byte[] data);
}
