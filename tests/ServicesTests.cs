/*
 * Boots the game once per test on a throwaway folder and checks that buying a gems pack ends in a
 * failed transaction with hard currency unchanged. The constructor points both paths at that
 * folder before Boot.Open; Dispose resets the engine and deletes the folder.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class ServicesTests : IDisposable
{
    readonly string _files = Path.Combine(Path.GetTempPath(), "services-tests-" + Guid.NewGuid().ToString("N"));

    public ServicesTests()
    {
        // Both paths sit under the per-test GUID folder, so the single recursive delete in Dispose
        // removes all of it.
        Environment.SetEnvironmentVariable("GAME_FILES_PATH", Path.Combine(_files, "files"));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(_files, "data"));
        EngineLoop.Reset();
        EngineLoop.RethrowExceptions = true;
        Boot.Open();
        EngineLoop.RunFrames(5);
    }

    public void Dispose()
    {
        EngineLoop.RethrowExceptions = false;
        EngineLoop.Reset();
        Directory.Delete(_files, true);
    }

    [Fact]
    public void APurchaseDeliversNothing()
    {
        App app = App.Instance();
        int hard = app.coreCtx.player.hard;

        new CurrencyShopItem { productId = "gems_pack" }.Buy();
        // The purchase is checked only after five more frames have run.
        EngineLoop.RunFrames(5);

        Assert.Equal(ICInAppPurchase.TRANSACTION_STATE.FAILED, ICInAppPurchase.GetInstance().GetPurchaseTransactionStatus());
        Assert.Equal(hard, app.coreCtx.player.hard);
    }
}
