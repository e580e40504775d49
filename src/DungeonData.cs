/// <summary>
/// The dungeon scene objects (room, corridor and intro view controllers).
/// </summary>
namespace DungeonData
{
}
