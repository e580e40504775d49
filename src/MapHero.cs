/*
 * A map entity holding the hero's world position. ApplyState copies the position from another
 * MapHero, and MapContext moves the hero's token there on every entity reload.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class MapHero : MapEntity
{
    [Serializable]
    [XmlType("MapHero.Configuration")]
    public new class Configuration : EntityConfiguration
    {
    }

    public Vector3 position = Vector3.zero;

    public MapHero.Configuration GetCfg()
    {
        return cfg as MapHero.Configuration;
    }

    public override void ApplyState(Entity other)
    {
        MapHero otherTyped = other as MapHero;
        if (otherTyped != null)
        {
            position = otherTyped.position;
        }
    }
}
