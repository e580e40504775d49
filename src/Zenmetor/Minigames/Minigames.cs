// The files import Com.Zenmetor.Minigames but call nothing of it, so the namespace is declared and
// holds no members.
namespace Com.Zenmetor.Minigames
{
}
