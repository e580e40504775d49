// Stand-in for the editor's part in level design: the editor's export command. A level designer lays out a map or a
// dungeon with the *Editor components under a ConfigurationExporter and has the editor export it; here the layout is a
// prefab description (stubs/UnityEngine/Prefab.cs), loaded and placed in the scene as the engine does a prefab, under
// the prefab's name as the editor places it. The exporter on its root is given the target asset path and exported:
// the entity configurations are written to Assets/Configs/Encounters/<target>.xml (under the current directory, the
// project's folder in the editor), where the game loads them by that name.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public static class LayoutExport
{
    /// <summary>Exports the layout at the given resource path ("Layouts/Map") to the target asset path ("GlobalMap").</summary>
    public static int Run(string layout, string target)
    {
        ConfigurationExporter exporter = Open(layout);
        exporter.targetAssetPath = target;
        exporter.Export();

        Console.WriteLine("Written: " + System.IO.Path.GetFullPath("Assets/Configs/Encounters/" + target + ".xml"));
        return 0;
    }

    /// <summary>Places the layout in the scene under the prefab's name; its root's exporter.</summary>
    public static ConfigurationExporter Open(string layout)
    {
        GameObject prefab = (GameObject)Resources.Load(layout, typeof(GameObject));
        GameObject level = Object.Instantiate(prefab);
        level.name = prefab.name;
        return level.GetComponent<ConfigurationExporter>();
    }
}
