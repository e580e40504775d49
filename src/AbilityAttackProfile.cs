/// <summary>
/// Pooled holder for an approach profile and a hit profile: Create resets both to null, and Destroy
/// returns any non-null one to ObjectCache before clearing them.
/// </summary>
public class AbilityAttackProfile : ICachedObject
{
	public ActorApproachProfile approachProfile;

	public ActorHitProfile hitProfile;

	public AbilityAttackProfile()
	{

	}

	public void Create(params object[] args)
	{
		Clear();
	}

	void Clear()
	{
		approachProfile = null;
		hitProfile = null;
	}

	public void Destroy()
	{
		if (approachProfile != null)
			ObjectCache.Delete(approachProfile);

		if (hitProfile != null)
			ObjectCache.Delete(hitProfile);

		Clear();
	}
}
