/// <summary>
/// The performance class of the Android device the game runs on.
/// </summary>
public static class AndroidQualitySettings
{
    /// <summary>
    /// Devices with less than this much memory (megabytes) are weak.
    /// </summary>
    private const int LOW_END_MEMORY_MB = 1024;

    /// <summary>
    /// Single-core devices are weak.
    /// </summary>
    private const int LOW_END_PROCESSORS = 1;

    /// <summary>
    /// Asked of the device once; a device with little memory or one core is QualityLowEnd.
    /// </summary>
    public static AndroidQuality Quality
    {
        get
        {
            if (!_quality.HasValue)
            {
                bool weak = AJavaTools.DeviceInfo.GetTotalMemoryMB() < LOW_END_MEMORY_MB
                    || AJavaTools.DeviceInfo.GetProcessorCount() <= LOW_END_PROCESSORS;
                _quality = weak ? AndroidQuality.QualityLowEnd : AndroidQuality.QualityHighEnd;
            }
            return _quality.Value;
        }
    }

    private static AndroidQuality? _quality;
}
