// Stand-in for the host's part of the Boot scene: the objects the engine would create when it opens
// the scene, with the components the game's code looks up. Nothing else of the scene is written.
using UnityEngine;

public static class Boot
{
    /// <summary>Makes the host build a scene's objects whenever its level opens (Boot's, the map's, a dungeon's), then opens Boot.</summary>
    public static void Open()
    {
        UnityEngine.Application.sceneBuilder = name => { if (name == "Boot") CreateBootObjects(); else if (name == MapScene.Level) MapScene.Build(); else DungeonScene.Build(name); };
        UnityEngine.Application.LoadLevel("Boot");
        EngineLoop.RunFrame();
    }

    /// <summary>The Boot scene's objects: the UI camera with its UI locker, the UI manager and the App object.</summary>
    public static void CreateBootObjects()
    {
        GameObject uiCamera = new GameObject("UICamera");
        uiCamera.AddComponent<Camera>().orthographic = true;
        uiCamera.AddComponent<Resident>();
        GameObject uiLocker = new GameObject("UILocker");
        uiLocker.transform.parent = uiCamera.transform;
        uiLocker.AddComponent<UILocker>();

        GameObject uiManager = new GameObject("UIManager");
        uiManager.AddComponent<UIManager>();
        uiManager.AddComponent<Resident>();

        GameObject app = new GameObject("App");
        app.AddComponent<Resident>();
        app.AddComponent<UnityApplication>();
        app.AddComponent<SoundManager>();
        app.AddComponent<InputAdapter>();
        app.AddComponent<GlobalTimers>();
        app.AddComponent<TipWindowQueue>();
        app.AddComponent<DialogsQueue>();
        app.AddComponent<OnScreenLog>();
        app.AddComponent<FpsCounter>();
        app.AddComponent<App>();
    }
}
