// Stand-in for the host's part of the map's scene ("GlobalMap"): the objects the game's code finds in it by
// name or type when the level loads, and nothing else of the scene. The map's entity file
// (Assets/Configs/Encounters/GlobalMap.xml) records, for each token that is a scene object, its scene path
// and where it stands (position, turn about y, scale); the scene has an object at each such path, placed so,
// with a collider for taps: a token tagged "Ground" (the ground taps walk on) or "CameraRestrict" (the area
// the camera keeps to) is a flat area, its scale across in x and z; any other token is a box of its scale,
// but for a quest trigger's, which marks an area the hero walks into and takes no taps.
// The fog of war (FogOfWar, found by type) lies over the ground, as wide as it.
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

public static class MapScene
{
    /// <summary>The map's level, which also names its entity file.</summary>
    public const string Level = "GlobalMap";

    /// <summary>Builds the map scene's objects: the tokens' scene objects and the fog of war.</summary>
    public static void Build()
    {
        string file = Path.Combine(UnityEngine.Application.dataPath, "Configs", "Encounters", Level + ".xml");
        XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";
        XElement[] entities = XDocument.Load(file).Root.Elements().ToArray();
        var tokens = entities
            .Where(e => (string)e.Attribute(xsi + "type") == "Token.Configuration")
            .Where(e => ((string)e.Element("type") ?? "SceneObject") == "SceneObject" && !string.IsNullOrEmpty((string)e.Element("scenePath")))
            .ToList();

        var questTriggers = entities
            .Where(e => (string)e.Attribute(xsi + "type") == "MapQuestTrigger.Configuration")
            .Select(e => (string)e.Element("id")).ToList();

        Transform ground = null;
        foreach (XElement token in tokens)
        {
            string[] tags = DungeonScene.Tags(token);
            Transform t = CreatePath((string)token.Element("scenePath"));
            XElement location = token.Element("location");
            if (location != null)
            {
                XElement p = location.Element("position");
                if (p != null) t.position = new Vector3((float)p.Element("x"), (float)p.Element("y"), (float)p.Element("z"));
                t.rotation = Quaternion.Euler(0f, (float?)location.Element("rotation") ?? 0f, 0f);
                t.localScale = Vector3.one * ((float?)location.Element("scale") ?? 1f);
            }

            if (questTriggers.Contains((string)token.Element("outterEntityId")))
                continue;
            BoxCollider collider = t.gameObject.AddComponent<BoxCollider>();
            if (tags.Contains("Ground") || tags.Contains("CameraRestrict"))
                collider.size = new Vector3(1f, 0f, 1f);
            if (tags.Contains("Ground"))
                ground = t;
        }

        GameObject fog = new GameObject("FogOfWar");
        if (ground != null)
        {
            fog.transform.position = ground.position;
            fog.transform.localScale = ground.localScale;
        }
        fog.AddComponent<FogOfWar>();
    }

    /// <summary>The object at a scene path ("Map/Cities/City"), made with the parents it lacks.</summary>
    static Transform CreatePath(string path)
    {
        Transform parent = null;
        foreach (string name in path.Trim('/').Split('/'))
        {
            Transform found = parent == null ? RootNamed(name) : parent.Find(name);
            if (found == null)
            {
                found = new GameObject(name).transform;
                found.parent = parent;
            }
            parent = found;
        }
        return parent;
    }

    static Transform RootNamed(string name)
    {
        GameObject go = GameObject.Find("/" + name);
        return go == null ? null : go.transform;
    }
}
