// The files import Zenmetor.User but call nothing of it, so the namespace is declared and holds no
// members.
namespace Zenmetor.User
{
}
