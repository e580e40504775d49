using UnityEngine;

/// <summary>
/// Text with the details of the build, shown in the about box's hidden page.
/// </summary>
public static class BuildInfoText
{
    /// <summary>
    /// The bundle version; in full also the build's tag and type, the engine, the platform and
    /// the device (locale, memory, processors).
    /// </summary>
    public static string Get(bool full)
    {
        string text = "Version " + BuildInfo.bundleVersion;
        if (full)
        {
            text += "\nBuild tag " + AJavaTools.Properties.GetBuildTag()
                + "\nBuild type " + AJavaTools.Properties.GetBuildType()
                + "\nEngine " + Application.unityVersion
                + "\nPlatform " + Application.platform
                + "\nLocale " + AJavaTools.DeviceInfo.GetDeviceLocale()
                + "\nMemory " + AJavaTools.DeviceInfo.GetTotalMemoryMB() + " MB, " + AJavaTools.DeviceInfo.GetProcessorCount() + " processors";
        }
        return text;
    }
}
