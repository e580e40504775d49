using System;
using System.Xml.Serialization;

/// <summary>
/// A round area of a dungeon (a room's walkable border, an area-effect place); its location's
/// scale is the radius.
/// </summary>
public class Area : Entity
{
    [Serializable]
    [XmlType("Area.Configuration")]
    public new class Configuration : EntityConfiguration
    {
        public Location location;
    }

    public Area.Configuration GetCfg()
    {
        return cfg as Area.Configuration;
    }
}
