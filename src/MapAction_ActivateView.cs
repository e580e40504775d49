/*
 * Builds and runs the sequence that brings up the global map. It locks map input, loads the
 * "GlobalMap" scene, restores fog of war from saved data, spawns every token, then initialises and
 * bounds the camera. Next it refreshes encounters, mines and portals, shows interactive objects,
 * scrolls to the hero and hands off to the intro. Start queues every step in order before
 * base.Start runs them. isDone and progress let a loading screen follow the sequence.
 */
using UnityEngine;

public class MapAction_ActivateView : ActionSequence, IContextAsyncOperation
{
	private MapContext ctx;
	
	public MapAction_ActivateView(MapContext ctx)
	{
		this.ctx = ctx;
	}	
	
	public bool isDone
	{
		// Any action state after Finished counts as done.
		get { return actionState > ActionState.Finished; }
	}
		
	public float progress
	{
		get { return (actions.Count == 0) ? 1 : (float) curActionPtr / (float) actions.Count; }
	}
	
	public override void Start()
	{
		Add(new MapAction_LockMapInput(ctx));
		Add(new ActionLoadLevel("GlobalMap", this, ActionLoadLevel.WaitType.WAIT_SCENE, true));
		Add(new ActionWait1Frame());

		Add(new ActionCall( () =>{
			// Fog state is restored only when the scene has a fog object and the app holds saved
			// fog data.
			ctx.fogOfWar = GameObject.FindObjectOfType(typeof(FogOfWarBase)) as FogOfWarBase;
            if (ctx.fogOfWar != null)
			{
				var fowData = ctx.app.fowData;
				if (fowData != null)
				{
					ctx.fogOfWar.Deserialize(fowData);
				}
			}
		}));
		// The extra frame is queued only if at least one token is spawned from a prefab, so the
		// camera and updates below run a frame after those spawns.
		bool atLeastOneSpawnEntity = false;
		foreach (var token in ctx.entities.GetAllOfType<Token>())
		{
			Add(new ActionSpawnToken(token));
			atLeastOneSpawnEntity |= token.type == Token.TokenType.SpawnedFromPrefab;
		}
        if (atLeastOneSpawnEntity)
        {
            Add(new ActionWait1Frame());
        }
		
		Add(new ActionCall(() =>
		{
			ctx.viewProcesses.Get<MapCameraController>().Init();
		}));
		
		Add(new MapAction_UpdateMapEncountersState(ctx));
		Add(new MapAction_UpdateMinesOnStart(ctx));
		Add(new MapAction_UpdatePortals(ctx));
		
		Add( new ActionCall(() =>
		{
			if (ctx.interactiveObjects != null && ctx.interactiveObjects.Count > 0)
			{
				foreach (var obj in ctx.interactiveObjects)
				{
					obj.AppearOnMap(AppearanceAnimation.None);
				}
			}
		}));
  		
		Add(new ActionWait1Frame());

		Add(new ActionCall(() =>
		{
			ctx.app.socialHandler.SendProgress();
		}));
		
		Add(new ActionWait1Frame());
		Add(new ActionCall(() =>
		{
            SetupCameraRestrictions();
		}));
		
		// The camera restrictions are set a frame after the progress report, before the scroll to
		// the hero.
		Add(new MapAction_ScrollCameraToToken(ctx, ctx.heroToken, 1));
		
		Add(new ActionCall(() =>
		{
            ctx.app.soundManager.PlayMusicByID("MapMusic");
            // The intro is started on its own rather than added to this sequence.
            new MapAction_Intro(ctx).Start();
        }));
				
		base.Start();
	}

    private void SetupCameraRestrictions()
    {
        // Requires a token tagged "CameraRestrict"; its collider, as a BoxCollider, is what bounds
        // the camera.
        Token tokenForArea = ctx.entities.FindEntityByTags<Token>("CameraRestrict");
        ctx.viewProcesses.Get<MapCameraController>().SetRestrictions(tokenForArea.GetCollider() as BoxCollider);
    }
}
