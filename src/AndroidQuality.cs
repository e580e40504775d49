/// <summary>
/// Performance classes of Android devices; a device at or under QualityLowEnd is treated as weak.
/// </summary>
public enum AndroidQuality
{
    QualityLowEnd,
    QualityHighEnd,
}
