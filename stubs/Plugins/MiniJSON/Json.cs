// Stands in for the MiniJSON reader/writer (MiniJSON.Json). The game's files import the namespace but call
// nothing of it; an assembly only carries a namespace that holds a type, so this is its one type, with no
// members.
namespace MiniJSON
{
	public static class Json
	{
	}
}
