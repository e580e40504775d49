using UnityEngine;

/// <summary>
/// The stars shown over a map entity: how many were won and how hard the mission is.
/// As the mission dialog shows them: the stars bar filled a quarter a star, the difficulty's
/// colour and its rating. It stands over its map point through the map camera's UIObjectLocator.
/// </summary>
public class MapStarsVisual : MonoBehaviour
{
    public UIProgressBar starsBar;
    public SlicedSprite difficultyColourPlate;
    public SpriteText difficultyRatingText;

    public void Initialize(int stars, MissionDifficulty relativeDifficulty, int difficultyRating)
    {
        // Each star fills a quarter of the bar, so 3 stars gives 0.75.
        starsBar.Value = stars * 0.25f;

        int index = (int)relativeDifficulty;
        // Colour plate has states 0 to 4; other values keep the previous colour.
        if (index >= 0 && index <= 4)
        {
            difficultyColourPlate.Play(index);
        }

        difficultyRatingText.Text = difficultyRating.ToString();

        UIObjectLocator.Locate(transform);
    }
}
