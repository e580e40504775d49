// Stands in for the friend-challenges plugin: challenges need a signed-in user, who never is here.
namespace Zenmetor.Plugins.AChallenges
{
    public static class Challenges
    {
        public static bool Supported
        {
            get { return false; }
        }
    }
}
