/*
 * At construction, queues a cutscene that locks input, then scrolls to the object and reveals fog
 * around it when it has a token. It then plays the appear or disappear, pauses, scrolls back to
 * the hero and unlocks input.
 */
using UnityEngine;

public class MapAction_ShowInteractiveObject : ActionSequence
{
    public MapAction_ShowInteractiveObject(MapContext ctx, MapInteractiveObject obj, bool shouldAppear)
    {
        Add(new MapAction_LockMapInput(ctx));
		
		if (obj.token != null)
		{
	        Add(new MapAction_ScrollCameraToToken(ctx, obj.token, 1));
			Add(new MapAction_RevealFog(ctx, obj.token.position, 2, 1));
		}

        if (shouldAppear)
			Add(new ActionCall(() => obj.AppearOnMap(AppearanceAnimation.Attractive)) );
        else
			Add(new ActionCall(() => obj.DisappearFromMap()) );

        Add(new ActionDelay(1.0f * 1000));
        Add(new MapAction_ScrollCameraToToken(ctx, ctx.heroToken, 1));
		Add(new MapAction_UnlockMapInput(ctx));
    }
}
