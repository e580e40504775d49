// The files import Zenmetor.CoreComponentsLib but call nothing of it, so the namespace is declared and holds no
// members.
namespace Zenmetor.CoreComponentsLib
{
}
