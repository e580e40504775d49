// Stand-in for the device's part: the Player's scripted input. Each step is <frame>:<action>[:<argument>],
// done at the start of that frame: the touches and the key go to the engine stand-in's Input, a press or a
// drop to the UI toolkit's control at an object path, pause and resume to the app. A screen point is x,y in
// pixels, or @name: where the collider of the world object of that name shows when the finger goes down.
// A wrong step is reported on the console and the run goes on.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class InputSteps
{
    /// <summary>Frames over which a drag or a pinch moves its fingers.</summary>
    const int MOVE_FRAMES = 5;

    readonly Dictionary<int, List<Action>> _steps = new Dictionary<int, List<Action>>();
    int _nextFinger;

    public InputSteps(IEnumerable<string> steps, int frames)
    {
        foreach (string step in steps)
        {
            try
            {
                string[] parts = step.Split(new[] { ':' }, 3);
                int frame = int.Parse(parts[0], CultureInfo.InvariantCulture);
                if (frame < 1 || frame > frames) throw new FormatException("frame " + frame + " is not in the run's 1.." + frames);
                Add(frame, parts[1], parts.Length > 2 ? parts[2] : null);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is OverflowException)
            {
                Report(step, e.Message);
            }
        }
    }

    /// <summary>Does the steps of a frame; called before the frame runs.</summary>
    public void Do(int frame)
    {
        List<Action> actions;
        if (!_steps.TryGetValue(frame, out actions)) return;
        foreach (Action a in actions)
        {
            // A tap's handlers run inside the engine's frame, which logs what they throw and goes on.
            try
            {
                a();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                if (EngineLoop.RethrowExceptions) throw;
            }
        }
    }

    void Add(int frame, string action, string argument)
    {
        Func<Vector2>[] at = action == "press" || action == "drop" || action == "hold" || argument == null ? null : Points(argument);
        float[] p = action == "hold" ? Numbers(argument) : null;
        switch (action)
        {
            case "press": At(frame, () => Press(argument)); break;
            case "drop":
                {
                    int colon = argument.LastIndexOf(':');
                    string path = argument.Substring(0, colon);
                    Func<Vector2> point = Points(argument.Substring(colon + 1))[0];
                    At(frame, () => Drop(path, point()));
                    break;
                }
            case "tap": Finger(frame, at[0], at[0], 1); break;
            case "hold":
                {
                    Vector2 point = new Vector2(p[0], p[1]);
                    Finger(frame, () => point, () => point, (int)p[2]);
                    break;
                }
            case "drag": Finger(frame, at[0], at[1], MOVE_FRAMES + 1); break;
            case "pinch":
                {
                    // Two fingers 100 pixels either side of the point, moving apart (or together) by the pixels given.
                    Vector2 half = new Vector2(100f, 0f), grow = new Vector2(Numbers(argument)[2] / 2f, 0f);
                    Finger(frame, () => at[0]() - half, () => at[0]() - half - grow, MOVE_FRAMES + 1);
                    Finger(frame, () => at[0]() + half, () => at[0]() + half + grow, MOVE_FRAMES + 1);
                    break;
                }
            case "back": At(frame, () => Input.ReleaseKey(KeyCode.Escape)); break;
            case "pause": At(frame, () => UnityEngine.Application.SendPause(true)); break;
            case "resume": At(frame, () => UnityEngine.Application.SendPause(false)); break;
            case "screen": At(frame, () => ScreenListing.Print("frame " + frame)); break;
            default: throw new FormatException("unknown action " + action);
        }
    }

    /// <summary>A finger down at from on the frame, moving to to over the frames before it lifts after length frames.
    /// Both points are taken when the finger goes down.</summary>
    void Finger(int frame, Func<Vector2> fromAt, Func<Vector2> toAt, int length)
    {
        int finger = _nextFinger++;
        Vector2 from = Vector2.zero, to = Vector2.zero;
        At(frame, () => { from = fromAt(); to = toAt(); Input.BeginTouch(finger, from); });
        int moves = Math.Min(MOVE_FRAMES, length - 1);
        if (fromAt != toAt)
            for (int i = 1; i <= moves; i++)
            {
                float part = (float)i / moves;
                At(frame + i, () => Input.MoveTouch(finger, from + (to - from) * part));
            }
        At(frame + length, () => Input.EndTouch(finger));
    }

    void At(int frame, Action action)
    {
        List<Action> actions;
        if (!_steps.TryGetValue(frame, out actions)) _steps[frame] = actions = new List<Action>();
        actions.Add(action);
    }

    static void Press(string path)
    {
        ControlBase control = Control(path);
        if (control != null && !control.SimulatePress()) Report("press:" + path, "the control takes no input now");
    }

    static void Drop(string path, Vector2 point)
    {
        ControlBase control = Control(path);
        if (control != null && !control.SimulateDrop(point)) Report("drop:" + path, "the control is not draggable or takes no input now");
    }

    static ControlBase Control(string path)
    {
        GameObject go = GameObject.Find(path);
        ControlBase control = go == null ? null : go.GetComponent<ControlBase>();
        if (control == null) Report(path, go == null ? "no active object at this path" : "no UI control on this object");
        return control;
    }

    /// <summary>The screen points of an argument: pairs of x,y numbers and @names, in their order.</summary>
    static Func<Vector2>[] Points(string text)
    {
        var points = new List<Func<Vector2>>();
        string[] items = text.Split(',');
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i].StartsWith("@"))
            {
                string name = items[i].Substring(1);
                points.Add(() => WorldPoint(name));
            }
            else if (i + 1 < items.Length)
            {
                Vector2 point = new Vector2(float.Parse(items[i], CultureInfo.InvariantCulture), float.Parse(items[++i], CultureInfo.InvariantCulture));
                points.Add(() => point);
            }
        }
        return points.ToArray();
    }

    static Vector2 WorldPoint(string name)
    {
        GameObject go = GameObject.Find(name);
        Collider collider = go == null ? null : go.GetComponent<Collider>();
        Vector2? point = collider == null ? null : ScreenListing.ScreenPoint(collider);
        if (!point.HasValue) Report("@" + name, go == null ? "no active object of this name" : "it has no collider in view; the finger goes to 0,0");
        return point ?? Vector2.zero;
    }

    static float[] Numbers(string text)
    {
        return Array.ConvertAll(text.Split(','), s => float.Parse(s, CultureInfo.InvariantCulture));
    }

    static void Report(string step, string why)
    {
        Console.WriteLine("Input step " + step + " not done: " + why);
    }
}
