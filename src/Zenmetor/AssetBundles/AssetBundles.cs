// Two files import a namespace AssetBundles but call nothing of it (AssetBundlesUtils is in the
// global namespace), so the namespace is declared and holds no members.
namespace AssetBundles
{
}
