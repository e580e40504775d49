// Stand-in for the engine's social platform interfaces (the leaderboard).

namespace UnityEngine.SocialPlatforms
{
    public interface ILeaderboard
    {
    }
}
