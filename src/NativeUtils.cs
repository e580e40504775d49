/// <summary>
/// Facts about the process the game runs in.
/// </summary>
public static class NativeUtils
{
    /// <summary>
    /// Memory the process uses now, in bytes (at most int.MaxValue).
    /// </summary>
    public static int GetCurrentMemoryBytes()
    {
        long bytes = System.Diagnostics.Process.GetCurrentProcess().WorkingSet64;
        return (int)System.Math.Min(bytes, int.MaxValue);
    }
}
