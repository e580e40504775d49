// The files import Zenmetor.DataManagement but call nothing of it, so the namespace is declared and holds no
// members.
namespace Zenmetor.DataManagement
{
}
