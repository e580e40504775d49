// Stands in for the ads and offers plugin (interstitials, more-games page, free-credits offer wall).
// No ad or offer is ever available, so nothing is shown and no credits are earned.
using Zenmetor.Plugins.AZenmetor;

namespace Zenmetor.Plugins.AAds
{
    public static class Advertising
    {
        public static bool IsGetMoreGamesSupported
        {
            get { return false; }
        }

        public static void LaunchGetMoreGames()
        {
            PluginLog.Log("Ads", "no more-games page available");
        }

        public static void LaunchGetFreeCredits()
        {
            PluginLog.Log("Ads", "no free-credits offers available");
        }

        public static void ShowInterstitial(string placement)
        {
            PluginLog.Log("Ads", "no interstitial available for placement " + placement);
        }
    }
}
