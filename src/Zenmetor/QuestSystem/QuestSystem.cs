// The files import Zenmetor.QuestSystem but call nothing of it, so the namespace is declared and holds no
// members.
namespace Zenmetor.QuestSystem
{
}
