// Stands in for the store-gift offer of the ads plugin: no gifting service exists here, so no gift is
// ever offered or given.
using Zenmetor.Plugins.AZenmetor;

namespace Zenmetor.Advertising.GooglePlayGift
{
    public static class Gifting
    {
        public static bool Supported
        {
            get { return false; }
        }

        /// <summary>Would show the service's gift offer.</summary>
        public static void ShowGiftOffer()
        {
            PluginLog.Log("Ads", "no gift offer available");
        }
    }
}
