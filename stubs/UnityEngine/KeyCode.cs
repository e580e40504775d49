// Stand-in for the engine's KeyCode: the keys the game names.
namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27
    }
}
