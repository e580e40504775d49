/*
 * Holds a prefab name, dummy type and duration, unlimited by default.
 */
using System;

public class ActorTimeEffect
{
	public string prefabName = string.Empty;
	public DummyMgr.Type dummy;
	public float duration = float.PositiveInfinity;
}
