/// <summary>
/// Objects of the game's campaigns.
/// </summary>
namespace CampaignObjects.Valterix
{
}
