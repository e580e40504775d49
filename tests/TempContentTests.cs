using System;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Tests that load prefab descriptions written to a temporary content folder, on a fresh engine that
/// rethrows what the game's code throws.
/// </summary>
public abstract class TempContentTests : IDisposable
{
    readonly string _root = Path.Combine(Path.GetTempPath(), "content-tests-" + Guid.NewGuid().ToString("N"));
    readonly string _contentRoot = Environment.GetEnvironmentVariable("GAME_CONTENT_ROOT");

    protected TempContentTests()
    {
        Environment.SetEnvironmentVariable("GAME_CONTENT_ROOT", _root);
        EngineLoop.Reset();
        EngineLoop.RethrowExceptions = true;
    }

    public void Dispose()
    {
        EngineLoop.RethrowExceptions = false;
        EngineLoop.Reset();
        Environment.SetEnvironmentVariable("GAME_CONTENT_ROOT", _contentRoot);
        Directory.Delete(_root, true);
    }

    /// <summary>Writes the description under the temporary Assets/ and instantiates it as the game loads prefabs.</summary>
    protected GameObject Instantiate(string path, string description)
    {
        string file = Path.Combine(_root, "Assets", path + ".prefab");
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, description);
        return (GameObject)Object.Instantiate(Resources.Load(path));
    }
}
