// The files import Zenmetor.UnityBuildSystem but call nothing of it, so the namespace is declared and holds no
// members.
namespace Zenmetor.UnityBuildSystem
{
}
