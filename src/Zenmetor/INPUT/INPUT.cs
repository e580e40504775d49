// The files import Zenmetor.INPUT but call nothing of it, so the namespace is declared and holds no
// members.
namespace Zenmetor.INPUT
{
}
