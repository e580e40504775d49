/// <summary>
/// The game's own namespace for its scene markers (the editors' menu "EpicHeroes").
/// </summary>
namespace EH
{
}
