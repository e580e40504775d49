using UnityEngine;
using Xunit;

public class ProjectileTests
{
    public ProjectileTests()
    {
        EngineLoop.Reset();
    }

    /// <summary>
    /// Flies the projectile from the origin to (6, 0, 8) at 10 units a second and runs frames
    /// until it reports; returns the frames it took and the highest point it passed.
    /// </summary>
    private static (int frames, float top) Fly(Projectile projectile, Vector3?[] reportedAt)
    {
        projectile.transform.position = Vector3.zero;
        projectile.TargetPosition = new Vector3(6, 0, 8);
        projectile.InitialVelocity = new Vector3(0, 10, 0);
        projectile.OnReached += p => reportedAt[0] = p.transform.position;
        projectile.Run();

        int frames = 0;
        float top = 0f;
        while (reportedAt[0] == null && frames < 300)
        {
            EngineLoop.RunFrame();
            frames++;
            top = Mathf.Max(top, projectile.transform.position.y);
        }
        return (frames, top);
    }

    [Fact]
    public void AProjectileReachesItsTargetAndReportsIt()
    {
        var straightAt = new Vector3?[1];
        var straight = Fly(new GameObject("Arrow").AddComponent<Projectile>(), straightAt);

        var ballistic = new GameObject("Loot").AddComponent<BallisticProjectile>();
        ballistic.trajectoryHeight = 2f;
        var arcAt = new Vector3?[1];
        var arc = Fly(ballistic, arcAt);

        // 10 units at 10 a second, a frame being 1/30 s.
        Assert.Equal(new Vector3(6, 0, 8), straightAt[0]);
        Assert.InRange(straight.frames, 30, 31);
        Assert.Equal(0f, straight.top);
        // The arc lands on the target after the same time, having risen about its height.
        Assert.Equal(new Vector3(6, 0, 8), arcAt[0]);
        Assert.InRange(arc.frames, 30, 31);
        Assert.InRange(arc.top, 1.9f, 2f);
    }
}
