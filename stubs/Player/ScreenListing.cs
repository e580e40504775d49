// Stand-in for the screen: nothing is drawn, so the Player prints what the screen would show, a line each:
// the active UI controls and texts (path, type, text, whether a button takes taps), the active colliders in
// the view of the current world camera (path, screen point), the player's currencies (coins, gems and the others) and the current context.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class ScreenListing
{
    public static void Print(string when)
    {
        Console.WriteLine("Screen (" + when + "):");
        var colliders = new List<Collider>();
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType(typeof(Transform)))
        {
            GameObject go = t.gameObject;
            ControlBase control = go.GetComponent<ControlBase>();
            SpriteText spriteText = go.GetComponent<SpriteText>();
            SysFontText sysFontText = go.GetComponent<SysFontText>();
            if (control != null || spriteText != null || sysFontText != null)
            {
                string type = control != null ? control.GetType().Name : spriteText != null ? "SpriteText" : "SysFontText";
                string text = spriteText != null ? spriteText.Text : sysFontText != null ? sysFontText.Text : null;
                string line = "  ui " + PathOf(t) + " [" + type + "]";
                if (text != null) line += " \"" + text + "\"";
                if (control is UIButton) line += control.controlIsEnabled ? " enabled" : " disabled";
                Console.WriteLine(line);
            }
            Collider collider = go.GetComponent<Collider>();
            if (collider != null && collider.enabled) colliders.Add(collider);
        }

        foreach (Collider collider in colliders)
        {
            Vector2? point = ScreenPoint(collider);
            if (point.HasValue) Console.WriteLine("  world " + PathOf(collider.transform) + " at " + Number(point.Value.x) + "," + Number(point.Value.y));
        }

        App app = App.Instance();
        if (app == null) return;
        var currencies = new List<string> { "soft=" + app.coreCtx.player.soft, "hard=" + GWalletHelper.GetBalance() };
        foreach (PlayerData.Currency c in app.coreCtx.player.currencies) currencies.Add(c.refId + "=" + c.amount);
        Console.WriteLine("  currencies: " + string.Join(", ", currencies));
        Console.WriteLine("  context: " + Program.DescribeContext(app));
    }

    /// <summary>Where the middle of a collider shows on the screen, in pixels; null when it is out of the world camera's view.</summary>
    public static Vector2? ScreenPoint(Collider collider)
    {
        Camera camera = WorldCamera();
        if (camera == null) return null;
        Vector3 v = camera.WorldToViewportPoint((collider.bounds.min + collider.bounds.max) * 0.5f);
        if (v.z <= 0f || v.x < 0f || v.x > 1f || v.y < 0f || v.y > 1f) return null;
        return new Vector2(v.x * Screen.width, v.y * Screen.height);
    }

    /// <summary>The camera that shows the game world: the main camera, else the deepest enabled perspective camera.</summary>
    static Camera WorldCamera()
    {
        Camera found = Camera.main;
        if (found != null) return found;
        foreach (Camera c in UnityEngine.Object.FindObjectsOfType(typeof(Camera)))
            if (c.enabled && !c.orthographic && (found == null || c.depth >= found.depth)) found = c;
        return found;
    }

    static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    static string Number(float f)
    {
        return f.ToString("0", CultureInfo.InvariantCulture);
    }
}
