using System;
using System.Xml.Serialization;

/// <summary>
/// A room of a dungeon; its spawns, areas and view controller are found by the room's id.
/// </summary>
public class DungeonRoom : Entity
{
    [Serializable]
    [XmlType("DungeonRoom.Configuration")]
    public new class Configuration : EntityConfiguration
    {
    }
}
