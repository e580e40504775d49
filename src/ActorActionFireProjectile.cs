/*
 * Fires a projectile from the actor's arrow dummy toward the position in the start parameters and
 * finishes when the projectile reports it has reached its target. A dead actor or a failed
 * instantiation finishes the action at once.
 */
using UnityEngine;

public class ActorActionFireProjectile : ActionWait<AOEStartParams>
{
    /// <summary>
    /// Выстреливает снаряд
    /// </summary>
    public Actor actor;
	/// <summary>
	/// Set only while the projectile is in flight; Release unsubscribes from it and clears it.
	/// </summary>
	public Projectile proj;
    public Vector3 startPosition;
    ActorProjectileProfile _projectileProfile;
    public ActorActionFireProjectile(ActorsResolver resolver, Actor actor, ActorProjectileProfile projectileProfile): base(resolver)
    {
        this.actor = actor;
        _projectileProfile = projectileProfile;
    }

    void Handle_ProjectileReached(Projectile proj) 
	{
        Finish();
	}

    protected override void Release()
    {
        // Detaching here stops a later reached event from finishing an action that is already
        // released.
        if (null != proj)
        {
            proj.OnReached -= Handle_ProjectileReached;
            proj = null;
        }
        base.Release();
    }

    public override void Start(AOEStartParams aoeStartParams)
    {
        base.Start(aoeStartParams);
        if (actor.isAlive)
        {
            Transform arrowDummy = actor.GetView().dummies.arrowDummy;
            startPosition = arrowDummy.position;
            // Spawns through the object cache at the dummy's position and rotation; a null result
            // ends the action.
            GameObject newProj = GameObjectCache.Instantiate<GameObject>(_projectileProfile.prefab, arrowDummy.position, arrowDummy.rotation);
            if (newProj == null)
            {
                Finish();
                return;
            }
            // The projectile is scaled uniformly by the actor's reference scale.
            float scale = actor.GetState().reference.scale;
            newProj.transform.localScale = new Vector3(scale, scale, scale);
            proj = newProj.GetComponent<Projectile>();
            proj.TargetPosition = aoeStartParams.position;
            // The initial velocity points only along Y, with the profile's velocity as its size.
            proj.InitialVelocity = new Vector3(0, _projectileProfile.velocity, 0);
            // Подписываемся на событие попадания в цель
            proj.OnReached += Handle_ProjectileReached;
            // И запускаем снаряд
            proj.Run();
        }
        else
        {
            Finish();
        }
	}
}
