/*
 * Animates a fog reveal by hooking the app's per-frame update. A bounded circle grows linearly
 * from zero to the target radius over the given time, and Release unhooks the update. Negative
 * times are made positive. With time 2 and radius 4, one second in posts radius 2. Once elapsed
 * time exceeds the duration it finishes without posting again.
 */
using UnityEngine;

public class MapAction_RevealFog : GameAction
{
	public MapAction_RevealFog(MapContext ctx, Vector3 position, float finalRadius, float timeSec)
	{
		_ctx = ctx;
		_position = position;
		_targetRadius = finalRadius;
		_revealTime = Mathf.Abs(timeSec);
	}
	
    public override void Start()
    {
		_ctx.app.unityApplication.OnUpdate += Update;
		_startTime = Time.time;
        base.Start();
    }
	
    public void Update()
    {
		float elapsedTime = Time.time - _startTime;

        float normTime = elapsedTime / _revealTime;
        if (normTime > 1)
        {
            Finish();
			return;
        }
		
		_ctx.fogOfWar.PostCircleBounded(_position, normTime * _targetRadius);
    }

	protected override void Release()
	{
		_ctx.app.unityApplication.OnUpdate -= Update;
		
		base.Release();
	}
	
	private Vector3 _position;
	private float _targetRadius;
	
	private float _startTime;
	private float _revealTime;	
	
	private MapContext _ctx;
}
