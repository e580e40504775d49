// Stand-in for the host program: opens the Boot scene as the engine does at launch, then runs
// the given number of frames of the engine stand-in's loop, doing the input steps given after
// it (see InputSteps) at the start of their frames. The engine's log goes to the console; at the
// end the screen listing (see ScreenListing) is printed. "export <layout> <target>" runs the editor's export
// command instead (see LayoutExport).
using System;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length > 0 && args[0] == "export") return LayoutExport.Run(args[1], args[2]);
        int frames = args.Length > 0 ? int.Parse(args[0]) : 300;
        InputSteps steps = new InputSteps(args.Skip(1), frames);
        string save = System.IO.Path.Combine(Application.persistentDataPath, App.saveFileName);
        bool hadSave = System.IO.File.Exists(save);
        for (int frame = 1; frame <= frames; frame++)
        {
            steps.Do(frame);
            if (frame == 1) Boot.Open();
            else EngineLoop.RunFrame();
        }
        App app = App.Instance();
        ScreenListing.Print("end");
        Console.WriteLine("Frames run: " + frames + ", game time " + Time.time.ToString("0.00") + " s");
        Console.WriteLine((hadSave ? "Save loaded from: " : "New save written to: ") + save);
        Console.WriteLine("Started context: " + DescribeContext(app));
        return 0;
    }

    public static string DescribeContext(App app)
    {
        if (app == null) return "none (App did not initialize)";
        if (app.coreCtx.isTutorial) return "tutorial stage " + app.coreCtx.tutorial.stage + StartedContexts(app);
        return app.coreCtx.player.firstContext + StartedContexts(app);
    }

    static string StartedContexts(App app)
    {
        return " (map " + app.mapCtx.started + ", dungeon " + app.dungeonCtx.started + ", ui " + app.uiCtx.started + ")";
    }
}
