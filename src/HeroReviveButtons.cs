using UnityEngine;

/// <summary>
/// The combat panel's buttons that revive the fallen heroes, one per hero.
/// </summary>
public class HeroReviveButtons : MonoBehaviour
{
	public void Initialize(App app)
	{
		throw new System.NotImplementedException();
	}

	public void SetVisibleAll(bool val)
	{
		throw new System.NotImplementedException();
	}

	public void DeactivateAll()
	{
		throw new System.NotImplementedException();
	}
}
