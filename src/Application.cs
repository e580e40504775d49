/*
 * Static facade with the same name as UnityEngine.Application. Code in the global namespace that
 * writes Application resolves to this class ahead of the imported Unity type. persistentDataPath
 * comes from AJavaTools.GameInfo.GetFilesPath, and temporaryCachePath returns that same path.
 * Every other member passes straight through to UnityEngine.Application.
 */
using UnityEngine;

public class Application
{
    public static string persistentDataPath
    {
        get
        {
            return AJavaTools.GameInfo.GetFilesPath();
        }
    }

    public static string temporaryCachePath
    {
        get
        {
            // Cache and persistent storage share one directory, so anything written as cache sits
            // beside saved data.
            return persistentDataPath;
        }
    }

    public static string streamingAssetsPath
    {
        get
        {
            return UnityEngine.Application.streamingAssetsPath;
        }
    }

    public static string dataPath
    {
        get
        {
            return UnityEngine.Application.dataPath;
        }
    }

    public static SystemLanguage systemLanguage
    {
        get
        {
            return UnityEngine.Application.systemLanguage;
        }
    }

    public static RuntimePlatform platform
    {
        get
        {
            return UnityEngine.Application.platform;
        }
    }

    public static bool isEditor
    {
        get
        {
            return UnityEngine.Application.isEditor;
        }
    }

    public static bool isPlaying
    {
        get
        {
            return UnityEngine.Application.isPlaying;
        }
    }

    public static NetworkReachability internetReachability
    {
        get
        {
            return UnityEngine.Application.internetReachability;
        }
    }

    public static string unityVersion
    {
        get
        {
            return UnityEngine.Application.unityVersion;
        }
    }

    /// <summary>
    /// Has a setter as well as a getter, so assigning here changes Unity's target frame rate
    /// directly.
    /// </summary>
    public static int targetFrameRate
    {
        get { return UnityEngine.Application.targetFrameRate; }
        set { UnityEngine.Application.targetFrameRate = value; }
    }

    public static string loadedLevelName
    {
        get
        {
            return UnityEngine.Application.loadedLevelName;
        }
    }

    public static void LoadLevel(string name)
    {
        UnityEngine.Application.LoadLevel(name);
    }

    public static void LoadLevel(int index)
    {
        UnityEngine.Application.LoadLevel(index);
    }

    public static void LoadLevelAdditive(string name)
    {
        UnityEngine.Application.LoadLevelAdditive(name);
    }

    public static void LoadLevelAdditive(int index)
    {
        UnityEngine.Application.LoadLevelAdditive(index);
    }

    public static AsyncOperation LoadLevelAsync(string name)
    {
        return UnityEngine.Application.LoadLevelAsync(name);
    }

    public static AsyncOperation LoadLevelAdditiveAsync(string name)
    {
        return UnityEngine.Application.LoadLevelAdditiveAsync(name);
    }

    public static void OpenURL(string url)
    {
        UnityEngine.Application.OpenURL(url);
    }

    public static void Quit()
    {
        UnityEngine.Application.Quit();
    }

    /// <summary>
    /// A superSize of 0 is passed through unchanged, so Unity decides the scaling.
    /// </summary>
    public static void CaptureScreenshot(string filename, int superSize = 0)
    {
        UnityEngine.Application.CaptureScreenshot(filename, superSize);
    }

    public static void RegisterLogCallback(UnityEngine.Application.LogCallback handler)
    {
        UnityEngine.Application.RegisterLogCallback(handler);
    }
}
