/*
 * Shows an arrow marker above a chosen token, with a trigger placed on it. PutOnSpecifiedToken
 * creates the arrow token and the trigger the first time it runs. On later calls it finds them
 * again by the tag equal to this pointer's id, then moves them onto the new target. Remove expects
 * both to exist, meaning PutOnSpecifiedToken ran first, because it dereferences what it finds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

public class MapPointer : MapEntity
{
    [Serializable]
    [XmlType("MapPointer.Configuration")]
    public new class Configuration : EntityConfiguration
    {
    }

    public void PutOnSpecifiedToken(MapContext ctx, Token targetToken)
    {
        const float tokenScale = 30f;

        // The lookup by this pointer's id tag matches the tag given below, so repeated calls reuse
        // one arrow instead of spawning another.
        var token = ctx.entities.FindEntityByTags<Token>(id);
        if (token == null)
        {
            token = new Token();
            token.Configure
                (
                    new Token.Configuration
                    {
                        id = id + "_token",
                        tags = new string[] { id },
                        outterEntityId = id,
                        type = Token.TokenType.SpawnedFromPrefab,
                        prefabPath = "Entities/Map/Items/ptp2_Arrow",
                        location = new Location
                        {
                            scale = tokenScale
                        }
                    }
                );

            token.BindToScene();
            ctx.entities.Add(token);
        }

        // Lifts the arrow 1.5 target radii above the target's centre; a radius of 2 places it 3
        // units higher.
        token.position = new Vector3(targetToken.position.x, targetToken.position.y + 3f * targetToken.GetRadius() / 2f, targetToken.position.z);
        token.rotation = targetToken.rotation;
        token.visible = true;

        var trigger = ctx.entities.FindEntityByTags<Trigger>(id);
        if (trigger == null)
        {
            trigger = new Trigger();
            trigger.Configure
                (
                    new Trigger.Configuration
                    {
                        id = id + "_trigger",
                        tags = new string[] { id, "Pointer" },
                        outterEntityId = id,
                        location = new Location()
                    }
                );

            ctx.entities.Add(trigger);
        }

        // The trigger gets a fresh copy of the arrow's location on every call, so it follows the
        // arrow to each new target.
        trigger.GetCfg().location = new Location(token.GetLocation());
        trigger.enabled = true;
    }

    public void Remove(MapContext ctx)
    {
        var token = ctx.entities.FindEntityByTags<Token>(id);
        token.RemoveFromScene();
        ctx.entities.Remove(token);

        var trigger = ctx.entities.FindEntityByTags<Trigger>(id);
        trigger.enabled = false;
        ctx.entities.Remove(trigger);
    }
}
