// Stands in for the stats plugin that starts the analytics session: there is no service to reach,
// so starting the session is only logged (CFlurry sends the events nowhere).
public static class AStats
{
    /// <summary>Nothing to connect to on this machine.</summary>
    public static void Init()
    {
    }

    public static class Flurry
    {
        public static void StartSession()
        {
            Zenmetor.Plugins.AZenmetor.PluginLog.Log("Stats", "analytics session started (events sent nowhere)");
        }
    }
}
