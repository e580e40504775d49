// The files import Zenmetor.FPC but call nothing of it, so the namespace is declared and holds no
// members.
namespace Zenmetor.FPC
{
}
