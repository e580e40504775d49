// Stand-in for the host's part of a dungeon's scene: the objects the game's code finds in it by name or
// type when the level loads, and nothing else of the scene. A dungeon's level is named by its id, which
// also names its entity file (Assets/Configs/Encounters/<id>.xml): the scene has the "DungeonCamera" and,
// for each room in that file, an object named after the room with its RoomViewController and the
// "Camera" dummy the room's view is taken from, above the room and looking down along +z.
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

public static class DungeonScene
{
    /// <summary>Builds the scene's objects when the level is a dungeon's; other levels are left empty.</summary>
    public static void Build(string level)
    {
        string file = Path.Combine(UnityEngine.Application.dataPath, "Configs", "Encounters", level + ".xml");
        if (!File.Exists(file)) return;
        XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";
        var rooms = XDocument.Load(file).Root.Elements()
            .Where(e => (string)e.Attribute(xsi + "type") == "DungeonRoom.Configuration")
            .Select(e => (string)e.Element("id")).ToList();
        if (rooms.Count == 0) return;

        GameObject camera = new GameObject("DungeonCamera");
        camera.AddComponent<Camera>();
        foreach (string room in rooms)
        {
            GameObject view = new GameObject(room);
            view.AddComponent<RoomViewController>();
            Transform dummy = new GameObject("Camera").transform;
            dummy.parent = view.transform;
            dummy.position = RoomCenter(file, room) + new Vector3(0f, 18f, -16f);
            // The game turns a camera dummy by -90 degrees about Y to get the camera's forward.
            dummy.rotation = Quaternion.Euler(48f, 0f, 0f) * Quaternion.Euler(0f, 90f, 0f);
        }
    }

    /// <summary>The middle of the room's spawns.</summary>
    static Vector3 RoomCenter(string file, string room)
    {
        var points = XDocument.Load(file).Root.Elements()
            .Where(e => (string)e.Element("outterEntityId") == room && e.Element("location") != null)
            .Select(e => e.Element("location").Element("position"))
            .Select(p => new Vector3((float)p.Element("x"), (float)p.Element("y"), (float)p.Element("z"))).ToList();
        if (points.Count == 0) return Vector3.zero;
        Vector3 sum = Vector3.zero;
        foreach (Vector3 p in points) sum += p;
        return sum / points.Count;
    }
}
