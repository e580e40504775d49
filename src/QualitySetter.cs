/*
 * Picks a Unity quality level from the device's Android quality class, then derives rendering and
 * feature switches and a combat UI scale from the name of whichever quality level is active. Init
 * runs the two steps in that order because SetupGame reads the level that SetupQualitySettings has
 * just applied. Every instance property has a private setter and is assigned only in SetupGame.
 * LowAssetBundles is static and checks the same Android threshold directly, so it does not need an
 * initialised instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class QualitySetter
{
	public bool ShadowsEnabled { get; private set; }
	public bool UIInteractiveShadersEnabled { get; private set; }
	public bool HiFiVFX { get; private set; }
	public int BlurPass { get; private set; }
	public bool FastPathfinding { get; private set; }
	public float CombatUIScale { get; private set; }
	public bool ShowRateMe { get; private set; }
	public bool ShowAdColony { get; private set; }
	public bool UnloadUITextures { get; private set; }
	public bool Challenges { get; private set; }

    private static Dictionary<string, int> sGraphicsAdjustmentPerDevice;
    
    public void Init()
	{
		SetupQualitySettings();
		SetupGame();
	}

	void SetupQualitySettings()
	{
        SetupQualitySettingsAndroid();
        return;
	}

    /// <summary>
    /// Compares the active level's name exactly and case-sensitively against each entry. An empty
    /// list never matches.
    /// </summary>
    private bool ContainsQuality(params string[] list)
    {
        var name = QualitySettings.names[QualitySettings.GetQualityLevel()];
        foreach (var item in list)
        {
            if (item == name)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True for every level name not in the list, including names this class never mentions, so
    /// features default to on.
    /// </summary>
    private bool OffForQualities(params string[] list)
    {
        return !ContainsQuality(list);
    }

    private bool OnForQualities(params string[] list)
    {
        return ContainsQuality(list);
    }

	void SetupGame()
	{
        // Example: with "AndroidHigh" active, no listed name matches and shadows are on. With
        // "AndroidLow" active they are off.
        ShadowsEnabled = OffForQualities("AndroidLow", "iPod4");
        UIInteractiveShadersEnabled = OffForQualities("AndroidLow", "iPod4", "iPhone4");
        HiFiVFX = OffForQualities("AndroidLow", "iPod4", "iPhone4");
        FastPathfinding = OffForQualities("AndroidLow", "iPod4", "iPhone4");
        ShowRateMe = OffForQualities("iPod4");
        UnloadUITextures = OnForQualities("iPod4", "PC&Mac");
        ShowAdColony = OffForQualities("iPod4");
        Challenges = OffForQualities("iPod4");

		// Every quality level gets the same blur setting.
		BlurPass = 0;

        // A level name with no case keeps the previous CombatUIScale, which is 0 on the first
        // call, and leaves Shader.globalMaximumLOD unchanged. Levels that set the LOD to 200
        // restrict shaders to subshaders at or below that LOD.
        switch (QualitySettings.names[QualitySettings.GetQualityLevel()])
        {   
            case "iPod4":
            case "iPhone4":
                CombatUIScale = 0.85f;
                Shader.globalMaximumLOD = 200;
                break;
            case "iPad2":
                CombatUIScale = 0.6f;
                break;
            case "iPhone4S":
                CombatUIScale = 0.85f;
                break;
            case "iPad3":
                CombatUIScale = 0.6f;
                break;
            case "AndroidLow":
            case "AndroidMedium":
                CombatUIScale = 0.85f;
                Shader.globalMaximumLOD = 200;
                break;
            case "AndroidHigh":
                CombatUIScale = 0.85f;
                break;
            case "PC&Mac":
                CombatUIScale = 1.0f;
                break;
            case "iPhone5":
            case "iPod5":
                CombatUIScale = 0.85f;
                break;
            case "iPad4":
                CombatUIScale = 0.6f;
                break;
            case "iPadMini1G":
                CombatUIScale = 0.75f;
                break;
            default:
                break;
        }
	}

    void SetupQualitySettingsAndroid()
    {
        // Devices rated low-end or lower get the medium level and all others get the high level,
        // so this path never requests "AndroidLow".
        if (AndroidQualitySettings.Quality <= AndroidQuality.QualityLowEnd)
        {
            SetQualitySettingByName("AndroidMedium");
        }
        else
        {
            SetQualitySettingByName("AndroidHigh");
        }
    }

    /// <summary>
    /// Finds the index of the named level by a linear search. If the name is absent, the loop
    /// leaves the index equal to names.Length and the level falls back to 0. Example: for names
    /// {"AndroidLow", "AndroidMedium", "AndroidHigh"}, "AndroidHigh" gives 2 and an unknown name
    /// gives 0.
    /// </summary>
    void SetQualitySettingByName(string qualitySettingName)
    {
        int qualitySettingLevel;
        for (qualitySettingLevel = 0; qualitySettingLevel < QualitySettings.names.Length; qualitySettingLevel++)
        {
            if (QualitySettings.names[qualitySettingLevel].Equals(qualitySettingName))
            {
                break;
            }
        }

        if (qualitySettingLevel >= QualitySettings.names.Length)
        {
            qualitySettingLevel = 0;
        }

        // Passing true also applies the expensive changes that come with a level switch, such as
        // anti-aliasing.
        QualitySettings.SetQualityLevel(qualitySettingLevel, true);
    }

    /// <summary>
    /// Uses the same low-end threshold as SetupQualitySettingsAndroid, so it is true exactly when
    /// that method chose "AndroidMedium".
    /// </summary>
    public static bool LowAssetBundles()
    {
        return AndroidQualitySettings.Quality <= AndroidQuality.QualityLowEnd;
    }

    public static bool TapjoyVideoEnabled()
    {
        return false;
    }
}
