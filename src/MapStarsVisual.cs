using UnityEngine;

/// <summary>
/// The stars shown over a map entity: how many were won and how hard the mission is.
/// </summary>
public class MapStarsVisual : MonoBehaviour
{
    public void Initialize(int stars, MissionDifficulty relativeDifficulty, int difficultyRating)
    {
        throw new System.NotImplementedException();
    }
}
