using System;
using System.Xml.Serialization;

/// <summary>
/// An encounter of a dungeon: the stages of a battle are tagged with its id.
/// </summary>
public class DungeonEncounter : Entity
{
    [Serializable]
    [XmlType("DungeonEncounter.Configuration")]
    public new class Configuration : EntityConfiguration
    {
    }
}
