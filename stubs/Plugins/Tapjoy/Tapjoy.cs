// Stands in for the offer-wall SDK's pay-per-action report and earned points: nothing is sent from this
// machine, and no offer is ever completed here, so no points are earned.
using Zenmetor.Plugins.AZenmetor;

namespace AAds
{
    public static class Tapjoy
    {
        /// <summary>The points earned on the offer wall since the last call: none, no offer is completed here.</summary>
        public static int TakeEarnedPoints()
        {
            return 0;
        }

        public static void ActionComplete(string actionId)
        {
            PluginLog.Log("Tapjoy", "action complete not sent: " + (actionId ?? "(no action id)"));
        }
    }
}
