/*
 * Monster ability record whose lookup can switch to a prefixed id, so Find("bite", true) searches
 * "monster_bite" instead of "bite".
 */
using UnityEngine;

public class AbilityMonsterRef : AbilityRef {
    public bool forCustomBehaviour;
    public bool skipFirstCast;

    public AbilityMonsterRef(string id) : base(id) {}

	public static string LargeId(string refId) {
		return "monster_" + refId;
	}

	public static AbilityMonsterRef Find(string refId, bool useLarge) {
		return Reference.Find<AbilityMonsterRef>(useLarge ? LargeId(refId) : refId);
	}
}
