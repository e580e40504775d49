/*
 * Allocates memory in one-megabyte byte arrays and keeps every array referenced in _fill.
 * FillMemoryCoroutine loops forever, calling AddMoreMemory and then waiting half a second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///     Helper component that can expand memory footprint without being calculated as Mono GC stuff.
/// </summary>
public class MemoryFiller : MonoBehaviour
{
    private class Logger : LoggerSingleton<Logger>
    {
        public Logger()
        {
            SetLoggerName("App.Memory");
            SetLevel(LoggerSingleton<Logger>.Level.Warning);
        }
    }

    #region Constants

    const int KILO_STEP = 1024;
    const float TIME_STEP_SEC = 0.5f;
    const string BUTTON_SPACE = "\n\n\n\n";

    #endregion // Constants

    #region Variables: Private

    // our list of memory fillers
    List<byte[]> _fill = new List<byte[]>();

    #endregion // Variables: Private

    #region Variables: Accessors
    // current memory in megabytes
    private int _fillMeg
    {
        // Each entry is one megabyte, so this equals the entry count, e.g. 3 arrays give
        // 3*1024/1024 = 3.
        get { return _fill.Count * KILO_STEP / KILO_STEP; }
    }
    private int _totalMeg
    {
        // Shifting by 20 divides bytes by 1,048,576, e.g. 52,428,800 bytes gives 50.
        get { return NativeUtils.GetCurrentMemoryBytes() >> 20; }
    }

    #endregion // Accessors

    #region Methods

    private IEnumerator FillMemoryCoroutine()
    {
        while (true)
        {
            AddMoreMemory();
            yield return new WaitForSeconds(TIME_STEP_SEC);
        }
    }
    private void AddMoreMemory()
    {
        int oneMB = KILO_STEP * KILO_STEP;
        var data = new byte[oneMB];

        for (int j = 0; j < oneMB; j++)
        {
            // The cast wraps, so values cycle 0 to 255, and every byte of the array is written.
            data[j] = (byte)j;
        }

        // Keeping the reference stops the array from being collected.
        _fill.Add(data);
    }
    #endregion // Methods
}
