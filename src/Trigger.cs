using System;
using System.Xml.Serialization;

/// <summary>
/// A round place on the map that reacts when the hero enters it; disabled triggers are skipped.
/// </summary>
public class Trigger : Entity
{
    [Serializable]
    [XmlType("Trigger.Configuration")]
    public new class Configuration : EntityConfiguration
    {
        public Location location;
    }

    [XmlIgnore]
    public bool enabled = true;

    public Trigger.Configuration GetCfg()
    {
        return cfg as Trigger.Configuration;
    }
}
