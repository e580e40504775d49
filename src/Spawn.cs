using System;
using System.Xml.Serialization;

/// <summary>
/// A point in a dungeon where an actor or a loot appears; found by its tags (formation slots
/// "Hero1".."Hero4", wave and prespawn tags).
/// </summary>
public class Spawn : Entity
{
    [Serializable]
    [XmlType("Spawn.Configuration")]
    public new class Configuration : EntityConfiguration
    {
        public Location location;
    }

    public Spawn.Configuration GetCfg()
    {
        return cfg as Spawn.Configuration;
    }
}
