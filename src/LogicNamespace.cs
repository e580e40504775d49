// Namespace some dialogs import for the game's logic helpers; the helpers they use live in the
// global namespace.
namespace Logic
{
}
