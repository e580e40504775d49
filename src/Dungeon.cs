using System;
using System.Xml.Serialization;

/// <summary>
/// The dungeon scene an encounter takes place in; its rooms and corridors lie inside it.
/// </summary>
public class Dungeon : Entity
{
    [Serializable]
    [XmlType("Dungeon.Configuration")]
    public new class Configuration : EntityConfiguration
    {
    }
}
