/*
 * Root map entity; GetCfg returns its configuration as Map.Configuration, or null if it is another
 * type.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class Map : Entity
{
    [Serializable]
    [XmlType("Map.Configuration")]
    public new class Configuration : EntityConfiguration
    {
    }

    public Map.Configuration GetCfg()
    {
        return cfg as Map.Configuration;
    }
}
