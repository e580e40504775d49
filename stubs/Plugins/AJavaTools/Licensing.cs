// Stands in for the Android bridge's licence listing of the phone plugins: no phone plugin is
// shipped here, so the list is empty.
namespace Zenmetor.Plugins.AJavaTools_Private
{
    public static class Licensing
    {
        public static string GetPluginsLicenses()
        {
            return string.Empty;
        }
    }
}
