/*
 * Instant action that puts a visual effect, looked up by id at construction, at a given position
 * and then finishes.
 */
using UnityEngine;

public class DungeonAction_SpawnEffect : GameAction
{
	private VFXRef _vfxRef;
	private Vector3 _target;
	
	public DungeonAction_SpawnEffect(string vfxId,  Vector3 target)
	{
		_vfxRef = Reference.Get<VFXRef>(vfxId);
		_target = target;
	}
	
	public override void Start()
	{
		base.Start();
		GameObject vfx = VFX.GetVFX(_vfxRef);
		vfx.transform.position = _target;
		Finish();
	}
	
}
