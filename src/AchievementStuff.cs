// Namespace the settings menu imports for its achievement helpers; the achievement types
// themselves (AchievementType, AchievementContext) live in the global namespace.
namespace AchievementStuff
{
}
