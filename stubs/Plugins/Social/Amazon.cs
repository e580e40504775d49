// Stands in for the other store's game services: the user is never signed in, so nothing is shown.
using Zenmetor.Plugins.AZenmetor;

namespace Zenmetor.Plugins.ASocial
{
    public static class Amazon
    {
        public static void ShowLeaderBoards()
        {
            PluginLog.Log("GameServices", "leaderboards not shown: not signed in");
        }
    }
}
