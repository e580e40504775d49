// The files import Zenmetor.Localization.SecureStorage but call nothing of it, so the namespace is
// declared and holds no members.
namespace Zenmetor.Localization.SecureStorage
{
}
