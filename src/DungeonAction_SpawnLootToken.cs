/*
 * Registers a token bound to the loot's game object in the context entities, with id "token_" plus
 * the loot id and that loot id as its outer entity, and finishes inside Start.
 */
using UnityEngine;

/// <summary>
/// Spawn token
/// </summary>
public class DungeonAction_SpawnLootToken : GameAction
{
	private GameObject _go;
	private DungeonLoot _loot;
	DungeonContext _ctx;

	public DungeonAction_SpawnLootToken(DungeonContext ctx, GameObject go, DungeonLoot loot)
	{
		_go = go;
		_loot = loot;
		_ctx = ctx;
	}

	public override void Start()
	{
		base.Start();


		var t = new Token ();
		t.preCached = true;
		t.Configure(new Token.Configuration()
			{
				type = Token.TokenType.BindedToGameObject,
				bindedGameObject = _go,
				id = "token_" + _loot.id,
				location = new Location(_go.transform),
				outterEntityId = _loot.id
			});
		t.BindToScene();
		_ctx.entities.Add (t);
		Finish();
	}
}
