using System;
using System.Xml.Serialization;

/// <summary>
/// A corridor joining two rooms of a dungeon, walked through in a transition.
/// </summary>
public class DungeonCorridor : Entity
{
    [Serializable]
    [XmlType("DungeonCorridor.Configuration")]
    public new class Configuration : EntityConfiguration
    {
    }
}
