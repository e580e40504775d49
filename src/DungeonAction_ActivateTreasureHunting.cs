/*
 * Fills a corridor's treasure spawn points with loot tokens when a transition starts. Start asks
 * the flow resolver for the corridor's treasure spawns, and FillSpawnPoints splits the loot
 * resolver's soft-currency budget over most of them. It keeps back amountCurrencies spawns for the
 * pending transition currencies. Each piece of loot becomes a Token through CreateToken, which
 * also marks on the statistics resolver that this transition holds bags. All of this runs inside
 * Start, so the action finishes in the same call.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DungeonAction_ActivateTreasureHunting : GameAction
{
    private DungeonContext _ctx;
    private DungeonCorridor _corridor;
    private DungeonStatisticsResolver _statistics;

    public DungeonAction_ActivateTreasureHunting(DungeonContext ctx, TransitionStage transition, DungeonCorridor corridor)
    {
        _ctx = ctx;
        _corridor = corridor;
        _statistics = ctx.processes.Get<DungeonStatisticsResolver>();
    }
    
    /// <summary>
    /// Builds one pickup: it instantiates the loot object, places it on the spawn and registers a
    /// token bound to that object, so the token follows the object's scene presence.
    /// </summary>
    private void CreateToken(DungeonLootResolver lootResolver, Spawn spawn, DungeonLoot loot)
    {
        Token token = new Token();
        GameObject lootObject = lootResolver.InstantiateLoot(loot);
        // The loot object is moved to the spawn before Location is built from its transform, so
        // the token's location is the spawn position.
        lootObject.transform.position = spawn.GetCfg().location.position;

        token.preCached = true;

        // The token id is derived from the loot id, and it keeps the spawn's tags.
        token.Configure(new Token.Configuration()
        {
            type = Token.TokenType.BindedToGameObject,
            bindedGameObject = lootObject,
            id = "token_" + loot.id,
            location = new Location(lootObject.transform),
            outterEntityId = loot.id,
            tags = spawn.tags
        });

        _ctx.entities.Add(token);
        token.BindToScene();

        // Set on every token created here, currency tokens included.
        _statistics.thereIsBagsInTransitions = true;
    }

    /// <summary>
    /// Soft money goes to a random subset of the non-currency spawns. Currency loot then goes to
    /// the spawns left over.
    /// </summary>
    private void FillSpawnPoints(Spawn[] treasureSpawns)
    {
        DungeonLootResolver lootResolver = _ctx.processes.Get<DungeonLootResolver>();

        // With no spawns nothing is placed, and the pending soft and currency amounts on the loot
        // resolver stay unused.
        if (treasureSpawns.Length == 0)
        {
            return;
        }

        int amountSoft = lootResolver.amountSoftForTransition;
        int amountCurrencies = lootResolver.amountCurrenciesForTransition;

        // Uses 60–80% of the non-currency spawns, rounded up. With 10 spawns, 2 currencies and a
        // roll of 0.7, ceil(0.7 * 8) = 6.
        int spawnAmount = Mathf.CeilToInt(UnityEngine.Random.Range(0.6f, 0.8f) * (treasureSpawns.Length - amountCurrencies));
        // Allows about an even share plus 2 per spawn. With 100 soft over 6 spawns, ceil(16.67) +
        // 2 = 19.
        int maxSoftInSpawn = spawnAmount == 0 ? 0 : Mathf.CeilToInt((float)amountSoft / (float)spawnAmount) + 2;
        // The range is 4 wide and never below zero, so the example gives a minimum of 15. Unity's
        // integer Random.Range excludes its maximum, so a roll gives 15 to 18.
        int minSoftInSpawn = System.Math.Max(0, maxSoftInSpawn - 4);
        int count = 0;

        List<Spawn> spawns = new List<Spawn>(treasureSpawns);

        // The loop ends only when spawns has shrunk to amountCurrencies entries, so it depends on
        // GetUniqueElement taking the chosen spawn out of the list. Spawns drawn after the soft
        // budget is used up get no token.
        while (amountCurrencies < spawns.Count)
        {
            Spawn spawn = RandomUtils.GetUniqueElement<Spawn>(spawns, treasureSpawns);

            if (amountSoft > 0)
            {
                count++;
                int points = System.Math.Min(amountSoft, UnityEngine.Random.Range(minSoftInSpawn, maxSoftInSpawn));
                // On the (spawnAmount - 1)-th placement all remaining soft goes into that one
                // token, so the whole budget is spent by then. If the budget ran out earlier,
                // points is 0 and no token is made.
                if (count == spawnAmount - 1)
                {
                    points = amountSoft;
                }
                amountSoft -= points;

                if (points > 0)
                {
                    CreateToken(lootResolver, spawn, lootResolver.AddMoneyLoot(points, true, "soft"));
                }
            }
        }

        // Places at most amountCurrencies currency tokens, and stops early if spawns or pending
        // currencies run out.
        for (int i = 0; spawns.Count > 0 && lootResolver.currenciesForTransition.Count > 0 && i < amountCurrencies; i++)
        {
            Spawn spawn = RandomUtils.GetUniqueElement<Spawn>(spawns, treasureSpawns);
            // Currencies are taken from the end of the list and removed, so each pending currency
            // is placed only once.
            DungeonLoot.Currency curr = lootResolver.currenciesForTransition[lootResolver.currenciesForTransition.Count - 1];
            lootResolver.currenciesForTransition.RemoveAt(lootResolver.currenciesForTransition.Count - 1);

            DungeonLoot currencyLoot = lootResolver.AddCurrencyLoot(curr, true);
            CreateToken(lootResolver, spawn, currencyLoot);
        }
    }

    public override void Start()
    {
        base.Start();

        // Input is unlocked both before and after the tokens are spawned.
        _ctx.processes.Get<TransitionInputResolver>().UnlockInput();

        Spawn[] treasureSpawns = _ctx.processes.Get<DungeonFlowResolver>().GetTreasureSpawnsForSpecifiedCorridor(_corridor);

        FillSpawnPoints(treasureSpawns);

        _ctx.processes.Get<TransitionInputResolver>().UnlockInput();

        Finish();
    }
}
