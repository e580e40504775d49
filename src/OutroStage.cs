using System;
using System.Xml.Serialization;

/// <summary>
/// Leaving the dungeon after the last combat.
/// </summary>
public class OutroStage : DungeonStage
{
    [Serializable]
    [XmlType("OutroStage.Configuration")]
    public new class Configuration : DungeonStage.Configuration
    {
    }
}
