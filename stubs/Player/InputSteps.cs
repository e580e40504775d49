// Stand-in for the device's part: the Player's scripted input. Each step is <frame>:<action>[:<argument>],
// done at the start of that frame: the touches and the key go to the engine stand-in's Input, a press or a
// drop to the UI toolkit's control at an object path, pause and resume to the app. A wrong step is reported
// on the console and the run goes on.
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
        foreach (Action a in actions) a();
    }

    void Add(int frame, string action, string argument)
    {
        float[] p = action == "press" || action == "drop" || argument == null ? null : Numbers(argument);
        switch (action)
        {
            case "press": At(frame, () => Press(argument)); break;
            case "drop":
                {
                    int colon = argument.LastIndexOf(':');
                    string path = argument.Substring(0, colon);
                    float[] point = Numbers(argument.Substring(colon + 1));
                    At(frame, () => Drop(path, new Vector2(point[0], point[1])));
                    break;
                }
            case "tap": Finger(frame, new Vector2(p[0], p[1]), new Vector2(p[0], p[1]), 1); break;
            case "hold": Finger(frame, new Vector2(p[0], p[1]), new Vector2(p[0], p[1]), (int)p[2]); break;
            case "drag": Finger(frame, new Vector2(p[0], p[1]), new Vector2(p[2], p[3]), MOVE_FRAMES + 1); break;
            case "pinch":
                {
                    // Two fingers 100 pixels either side of the point, moving apart (or together) by the pixels given.
                    Vector2 c = new Vector2(p[0], p[1]), half = new Vector2(100f, 0f), grow = new Vector2(p[2] / 2f, 0f);
                    Finger(frame, c - half, c - half - grow, MOVE_FRAMES + 1);
                    Finger(frame, c + half, c + half + grow, MOVE_FRAMES + 1);
                    break;
                }
            case "back": At(frame, () => Input.ReleaseKey(KeyCode.Escape)); break;
            case "pause": At(frame, () => UnityEngine.Application.SendPause(true)); break;
            case "resume": At(frame, () => UnityEngine.Application.SendPause(false)); break;
            case "screen": At(frame, () => ScreenListing.Print("frame " + frame)); break;
            default: throw new FormatException("unknown action " + action);
        }
    }

    /// <summary>A finger down at from on the frame, moving to to over the frames before it lifts after length frames.</summary>
    void Finger(int frame, Vector2 from, Vector2 to, int length)
    {
        int finger = _nextFinger++;
        At(frame, () => Input.BeginTouch(finger, from));
        int moves = Math.Min(MOVE_FRAMES, length - 1);
        if (from != to)
            for (int i = 1; i <= moves; i++)
            {
                Vector2 point = from + (to - from) * ((float)i / moves);
                At(frame + i, () => Input.MoveTouch(finger, point));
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

    static float[] Numbers(string text)
    {
        return Array.ConvertAll(text.Split(','), s => float.Parse(s, CultureInfo.InvariantCulture));
    }

    static void Report(string step, string why)
    {
        Console.WriteLine("Input step " + step + " not done: " + why);
    }
}
