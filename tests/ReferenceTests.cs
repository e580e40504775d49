/*
 * Each test builds Reference from one text asset holding a "tiers" table; Dispose resets it so
 * built records do not carry over between tests.
 */
using System;
using UnityEngine;
using Xunit;

public class ReferenceTests : IDisposable
{
    public void Dispose()
    {
        Reference.Reset();
    }

    static void Build(string records)
    {
        Reference.Reset();
        Reference.Build(new[] { new TextAsset("<reference><table id=\"tiers\"><records>" + records + "</records></table></reference>") });
    }

    [Fact]
    public void RowsFillTheirRecordsAndALaterRowMergesIntoTheSameRecord()
    {
        // Both rows share the id tier1, so the second row adds KRarity2 to the record the first
        // row made; "0,5" is read as 0.5.
        Build("<record refClass=\"TierRef\" id=\"tier1\" number=\"1\" KRarity1=\"0,5\"/>" +
              "<record refClass=\"TierRef\" id=\"tier1\" KRarity2=\"2\"/>");

        TierRef tier = Reference.Get<TierRef>("tier1");
        Assert.Equal(1, tier.number);
        Assert.Equal(0.5f, tier.KRarity1);
        Assert.Equal(2f, tier.KRarity2);
        // The same instance is returned when it is looked up through the base type ReferenceItem.
        Assert.Same(tier, Reference.Find<ReferenceItem>("tier1"));
    }

    [Fact]
    public void AnUnknownFieldAbortsTheBuild()
    {
        // The attribute colour matches no field of TierRef, and Build throws instead of skipping
        // it.
        Assert.Throws<Exception>(() => Build("<record refClass=\"TierRef\" id=\"tier1\" colour=\"red\"/>"));
    }
}
