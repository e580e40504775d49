// Stand-in for the engine's UI event system namespace (the files only import it).
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
    }
}
