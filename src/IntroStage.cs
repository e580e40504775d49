using System;
using System.Xml.Serialization;

/// <summary>
/// Entering the dungeon: the party walks into entryRoomId, shortly when it comes from prevRoomId (a non-empty id) or useShortIntro is set.
/// </summary>
public class IntroStage : DungeonStage
{
    [Serializable]
    [XmlType("IntroStage.Configuration")]
    public new class Configuration : DungeonStage.Configuration
    {
        public string entryRoomId;
        public string prevRoomId = string.Empty;
        public bool useShortIntro;
    }

    public new IntroStage.Configuration GetCfg()
    {
        return cfg as IntroStage.Configuration;
    }
}
