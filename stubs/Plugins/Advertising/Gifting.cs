// Stands in for the store-gift offer of the ads plugin: no gifting service exists here.
namespace Zenmetor.Advertising.GooglePlayGift
{
    public static class Gifting
    {
        public static bool Supported
        {
            get { return false; }
        }
    }
}
