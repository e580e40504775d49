using UnityEngine;

/// <summary>
/// Dialog that tells the player it is time to upgrade; ShowDialog tells whether it was shown.
/// </summary>
public class TimeToUpgradeDialog : AbstractDialog
{
    protected override string GetPrefabName() { return "TimeToUpgradeDialog"; }

    public static bool ShowDialog(App app, Context ctx)
    {
        throw new System.NotImplementedException();
    }
}
