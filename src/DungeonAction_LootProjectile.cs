/*
 * Flies a loot object along a ballistic arc to finishPos and finishes when it arrives. With no
 * object given, it finishes at once.
 */
using UnityEngine;

public class DungeonAction_LootProjectile : GameAction
{	
	GameObject _go;
	Vector3 _finishPos;

	public DungeonAction_LootProjectile(GameObject go, Vector3 finishPos)
	{	
		_go = go;
		_finishPos = finishPos;
	}

	void Handle_ProjectileReached(Projectile proj)
	{				
		_go = null;		
		Finish();
	}

	public override void Start()
	{
		base.Start();

		if ( null != _go)
		{
			// An existing BallisticProjectile component is reused, and one is added only when
			// absent.
			var bp = _go.GetComponent<BallisticProjectile>();
			if(null == bp)
				bp = _go.AddComponent<BallisticProjectile>();

			bp.trajectoryHeight = 2f;
			bp.TargetPosition = _finishPos;
			bp.InitialVelocity = new Vector3(0, 15, 0);
			bp.followTraectoryOrientation = false;
			bp.OnReached += Handle_ProjectileReached;
			bp.Run();
		}
		else
		{
			Finish();
		}
    }
   

}
