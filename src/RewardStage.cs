using System;
using System.Xml.Serialization;

/// <summary>
/// The reward step of an encounter.
/// </summary>
public class RewardStage : DungeonStage
{
    [Serializable]
    [XmlType("RewardStage.Configuration")]
    public new class Configuration : DungeonStage.Configuration
    {
    }
}
