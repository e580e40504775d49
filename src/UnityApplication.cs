using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Zenmetor.Plugins.ASocial;

/// <summary>
/// The application object of the boot scene: the one place that hands out engine ticks to plain
/// classes (every frame, every 100 ms and 300 ms of game time, every 300 ms of real time), tells
/// about pauses and restarts, and finds the global components.
/// </summary>
public class UnityApplication : MonoBehaviour
{
    private const float TICK_100MS = 0.1f;
    private const float TICK_300MS = 0.3f;

    private static UnityApplication _instance;

    /// <summary>
    /// Set by LoadICloudResult when a cloud load has ended, with or without an error.
    /// </summary>
    public static bool loadingFromCloudDone;
    public static bool cloudLoadError;

    /// <summary>
    /// Near clip plane of the map camera.
    /// </summary>
    public float Android_CameraNearPlane = 0.3f;

    public event Action OnUpdate;
    public event Action OnUpdate100Ms;
    public event Action OnUpdate300Ms;
    public event Action OnRealtimeUpdate300Ms;

    /// <summary>
    /// Occurs with true when the application goes to the background and false when it is back.
    /// </summary>
    public event Action<bool> OnAppPause;

    /// <summary>
    /// Occurs when the game restarts from the boot scene.
    /// </summary>
    public event Action OnAppRestart;

    private float _time100Ms;
    private float _time300Ms;
    private float _realtime300Ms;

    public static UnityApplication Instance()
    {
        return _instance;
    }

    public static bool IsInitialized()
    {
        return _instance != null;
    }

    /// <summary>
    /// The scene's component of this type (such as the UI manager), or null.
    /// </summary>
    public static T GetGlobalComponent<T>() where T : Component
    {
        if (_instance != null)
        {
            T own = _instance.GetComponent<T>();
            if (own != null)
            {
                return own;
            }
        }
        return UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
    }

    /// <summary>
    /// Tells the restart to the listeners, then forgets every listener of the old session.
    /// </summary>
    public void Restart()
    {
        LangUtils.InvokeEvent(OnAppRestart);
        OnUpdate = null;
        OnUpdate100Ms = null;
        OnUpdate300Ms = null;
        OnRealtimeUpdate300Ms = null;
        OnAppPause = null;
        OnAppRestart = null;
    }

    /// <summary>
    /// Logs how many listeners each tick has, to spot the ones a finished context left behind.
    /// </summary>
    public void LogUpdates()
    {
        Debug.Log(string.Format("UnityApplication listeners: update {0}, 100 ms {1}, 300 ms {2}, realtime 300 ms {3}, pause {4}, restart {5}",
            Count(OnUpdate), Count(OnUpdate100Ms), Count(OnUpdate300Ms), Count(OnRealtimeUpdate300Ms), Count(OnAppPause), Count(OnAppRestart)));
    }

    /// <summary>
    /// Loads the save from the cloud, giving up after the timeout; the result goes to the
    /// handler.
    /// </summary>
    public void LoadFromICloud(float timeout, Action<bool> onResult)
    {
        loadingFromCloudDone = false;
        cloudLoadError = false;
        bool answered = false;
        PlayGameServices.LoadFromCloud(data =>
        {
            if (answered)
            {
                return;
            }
            answered = true;
            // A save found in the cloud replaces the local one; the game reads it when it
            // relaunches.
            bool success = null != data && 0 < data.Length;
            if (success)
            {
                string file = Path.Combine(AJavaTools.GameInfo.GetFilesPath(), App.saveFileName);
                StorageManager.WriteToLocation(file, file, data);
            }
            onResult(success);
        });
        if (!answered)
        {
            StartCoroutine(GiveUpCloudLoad(timeout, () => answered, () => { answered = true; onResult(false); }));
        }
    }

    private IEnumerator GiveUpCloudLoad(float timeout, Func<bool> answered, Action giveUp)
    {
        float end = Time.realtimeSinceStartup + timeout;
        while (Time.realtimeSinceStartup < end)
        {
            if (answered())
            {
                yield break;
            }
            yield return null;
        }
        if (!answered())
        {
            giveUp();
        }
    }

    /// <summary>
    /// Notes the end of a cloud load.
    /// </summary>
    public void LoadICloudResult(bool success)
    {
        cloudLoadError = !success;
        loadingFromCloudDone = true;
    }

    private static int Count(Delegate listeners)
    {
        return listeners != null ? listeners.GetInvocationList().Length : 0;
    }

    void Awake()
    {
        _instance = this;
        _realtime300Ms = Time.realtimeSinceStartup;
    }

    void Update()
    {
        LangUtils.InvokeEvent(OnUpdate);

        _time100Ms += Time.deltaTime;
        if (_time100Ms >= TICK_100MS)
        {
            _time100Ms -= TICK_100MS;
            LangUtils.InvokeEvent(OnUpdate100Ms);
        }
        _time300Ms += Time.deltaTime;
        if (_time300Ms >= TICK_300MS)
        {
            _time300Ms -= TICK_300MS;
            LangUtils.InvokeEvent(OnUpdate300Ms);
        }
        if (Time.realtimeSinceStartup - _realtime300Ms >= TICK_300MS)
        {
            _realtime300Ms = Time.realtimeSinceStartup;
            LangUtils.InvokeEvent(OnRealtimeUpdate300Ms);
        }
    }

    void OnApplicationPause(bool pause)
    {
        LangUtils.InvokeEvent(OnAppPause, pause);
    }
}
