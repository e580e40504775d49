/*
 * Wraps a profile of any reference type as a stackable influence whose action-point budget Spend
 * counts down and Stack refills to the maximum.
 */
using UnityEngine;

public class AbilityProfile<T> : IInfluence, IInfluenceDiscret where T : class
{
	private int _actionPoints;

	public int maxActionPoints {get; private set;}

	public ActorAbilityProfile parent {get; set;}

	public T profile;

	public AbilityProfile(T profile, int maxActionPoints)
	{
		this.maxActionPoints = maxActionPoints;
		this._actionPoints = maxActionPoints;

		this.profile = profile;
	}

	public bool Spend()
	{
		_actionPoints--;
		// Reports exhaustion once the count reaches zero or below; with a maximum of 3, the third
		// call returns true, and later calls keep lowering the count.
		return _actionPoints <= 0;
	}

	public void Stack()
	{
		_actionPoints = maxActionPoints;
	}

	public bool IsTheSame(IInfluence ifluence)
	{
		var abilityIfluence = ifluence as AbilityProfile<T>;

		if (abilityIfluence != null)
		{
			return parent == abilityIfluence.parent && profile == abilityIfluence.profile;
		}
		return false;
	}

	public IInfluence MakeTheSame()
	{
		return new AbilityProfile<T>(profile, maxActionPoints) {parent = parent};
	}

	public bool IsStackable
	{
		get {return true;}
	}
}
