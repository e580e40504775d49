// Stands in for the offer-wall SDK's pay-per-action report: nothing is sent from this machine.
using Zenmetor.Plugins.AZenmetor;

namespace AAds
{
    public static class Tapjoy
    {
        public static void ActionComplete(string actionId)
        {
            PluginLog.Log("Tapjoy", "action complete not sent: " + (actionId ?? "(no action id)"));
        }
    }
}
