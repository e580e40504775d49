// Stand-in for the host's part of a dungeon's scene: the objects the game's code finds in it by name or
// type when the level loads, and nothing else of the scene. A dungeon's level is named by its id, which
// also names its entity file (Assets/Configs/Encounters/<id>.xml): the scene has the "DungeonCamera" and,
// for each room in that file, an object named after the room with its RoomViewController and the
// "Camera" dummy the room's view is taken from, above the room and looking down along +z; and the room's
// intro ("intro[<room>]", an IntroViewController) with the same camera dummy and the heroes' dummies
// "Hero1".."Hero4" where the room's entry formation stands. No clip moves those dummies (no art). Each
// corridor between two rooms (a corridor's first two tags name the rooms it leads from and to) has its
// transition view ("transition[<corridor>]", a TransitionViewController) whose clip runs the heroes' dummies
// from the first room's exit formation to the second room's entry formation and the "Camera" dummy along
// with them, over the time a walk takes.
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
        XElement[] entities = XDocument.Load(file).Root.Elements().ToArray();
        var rooms = entities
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
            dummy.position = RoomCenter(entities, room) + CAMERA_OFFSET;
            dummy.rotation = CameraRotation;

            GameObject intro = new GameObject("intro[" + room + "]");
            intro.AddComponent<IntroViewController>();
            Transform introCamera = new GameObject("Camera").transform;
            introCamera.parent = intro.transform;
            introCamera.position = dummy.position;
            introCamera.rotation = dummy.rotation;
            for (int slot = 1; slot <= 4; slot++)
            {
                Vector3? entry = FormationPoint(entities, room, "Entry", "Hero" + slot);
                if (!entry.HasValue) continue;
                Transform hero = new GameObject("Hero" + slot).transform;
                hero.parent = intro.transform;
                hero.position = entry.Value;
            }
        }

        foreach (XElement corridor in entities.Where(e => (string)e.Attribute(xsi + "type") == "DungeonCorridor.Configuration"))
        {
            string[] joins = Tags(corridor);
            if (joins.Length < 2) continue;
            BuildTransition(entities, (string)corridor.Element("id"), joins[0], joins[1]);
        }
    }

    /// <summary>Where a camera dummy stands from the middle of what it looks at.</summary>
    static readonly Vector3 CAMERA_OFFSET = new Vector3(0f, 18f, -16f);

    /// <summary>A camera dummy's turn: the game turns it by -90 degrees about Y to get the camera's forward.</summary>
    static Quaternion CameraRotation
    {
        get { return Quaternion.Euler(48f, 0f, 0f) * Quaternion.Euler(0f, 90f, 0f); }
    }

    /// <summary>Units a second the corridor's camera moves at.</summary>
    const float TRANSITION_PACE = 5f;

    /// <summary>The corridor's view: one clip moving each hero slot's dummy from the exit point of the room it leaves
    /// to the entry point of the room it enters, and the camera dummy above the middle of them.</summary>
    static void BuildTransition(XElement[] entities, string corridor, string fromRoom, string toRoom)
    {
        GameObject view = new GameObject("transition[" + corridor + "]");
        view.AddComponent<TransitionViewController>();
        var clip = new AnimationClip();
        clip.name = "transition";
        var runs = new System.Collections.Generic.List<(string slot, Vector3 from, Vector3 to)>();
        for (int slot = 1; slot <= 4; slot++)
        {
            Vector3? from = FormationPoint(entities, fromRoom, "Exit", "Hero" + slot), to = FormationPoint(entities, toRoom, "Entry", "Hero" + slot);
            if (from.HasValue && to.HasValue) runs.Add(("Hero" + slot, from.Value, to.Value));
        }
        if (runs.Count == 0) return;
        Vector3 cameraFrom = runs.Aggregate(Vector3.zero, (sum, r) => sum + r.from) / runs.Count + CAMERA_OFFSET;
        Vector3 cameraTo = runs.Aggregate(Vector3.zero, (sum, r) => sum + r.to) / runs.Count + CAMERA_OFFSET;
        float length = (cameraTo - cameraFrom).magnitude / TRANSITION_PACE;
        foreach (var run in runs)
        {
            Transform hero = new GameObject(run.slot).transform;
            hero.parent = view.transform;
            hero.position = run.from;
            Move(clip, run.slot, run.from, run.to, length);
        }
        Transform camera = new GameObject("Camera").transform;
        camera.parent = view.transform;
        camera.position = cameraFrom;
        camera.rotation = CameraRotation;
        Move(clip, "Camera", cameraFrom, cameraTo, length);
        Animation animation = view.AddComponent<Animation>();
        animation.AddClip(clip, clip.name);
        animation.clip = clip;
    }

    /// <summary>Curves moving the dummy at the path in a straight line over the time.</summary>
    static void Move(AnimationClip clip, string path, Vector3 from, Vector3 to, float length)
    {
        for (int axis = 0; axis < 3; axis++)
            clip.SetCurve(path, typeof(Transform), "m_LocalPosition." + "xyz"[axis], new AnimationCurve(new Keyframe(0f, from[axis]), new Keyframe(length, to[axis])));
    }

    /// <summary>Where the room's spawn of the formation (Entry, Exit...) for the hero slot stands, if the room has one.</summary>
    static Vector3? FormationPoint(XElement[] entities, string room, string formation, string slot)
    {
        foreach (XElement e in entities)
        {
            string[] tags = Tags(e);
            if ((string)e.Element("outterEntityId") != room || !tags.Contains(formation) || !tags.Contains(slot) || e.Element("location") == null) continue;
            return Position(e);
        }
        return null;
    }

    /// <summary>The middle of the room's spawns.</summary>
    static Vector3 RoomCenter(XElement[] entities, string room)
    {
        var points = entities
            .Where(e => (string)e.Element("outterEntityId") == room && e.Element("location") != null)
            .Select(Position).ToList();
        if (points.Count == 0) return Vector3.zero;
        Vector3 sum = Vector3.zero;
        foreach (Vector3 p in points) sum += p;
        return sum / points.Count;
    }

    /// <summary>An entity configuration's tags, none when it has no tags element.</summary>
    internal static string[] Tags(XElement entity)
    {
        return entity.Element("tags") == null ? new string[0] : entity.Element("tags").Elements("string").Select(t => (string)t).ToArray();
    }

    /// <summary>Where the entity configuration's location stands.</summary>
    static Vector3 Position(XElement entity)
    {
        XElement p = entity.Element("location").Element("position");
        return new Vector3((float)p.Element("x"), (float)p.Element("y"), (float)p.Element("z"));
    }
}
