/*
 * Shows a hero's level and the fraction of XP toward the next level, or empty values when there is
 * no hero.
 */
using UnityEngine;

public class LevelPlate : MonoBehaviour
{
	public SpriteText levelLabel;
	public UIProgressBar progressBar;

	public void SetHero(Hero hero)
	{
		if (hero == null)
		{
			levelLabel.Text = string.Empty;
			progressBar.Value = 0.0F;
		}
		else
		{
			levelLabel.Text = Zenmetor.Localization.Strings.GetString("Level") + " " + hero.level.ToString();
			// The zero check guards the division; 30 XP of 120 gives 0.25.
			if (hero.GetNextLvlXP() != 0)
			{
				progressBar.Value = hero.deltaXp / (float)hero.GetNextLvlXP();
			}
			else
			{
				progressBar.Value = 0.0F;
			}
		}
	}
}
