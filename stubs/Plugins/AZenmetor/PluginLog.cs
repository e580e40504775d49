// Stands in for the maker's core phone plugin: the one place where the plugin stand-ins report
// what a phone would have shown or done (prompts, toasts, refused services), through the engine log.
namespace Zenmetor.Plugins.AZenmetor
{
    internal static class PluginLog
    {
        internal static void Log(string plugin, string message)
        {
            UnityEngine.Debug.Log("[" + plugin + "] " + message);
        }
    }
}
