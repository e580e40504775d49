/*
 * Treasure on the map whose configuration holds a gold capacity. Only the pickedUpByHero flag is
 * carried over from another instance by ApplyState.
 */
using System;
using System.Xml.Serialization;

public class MapTreasure : MapEntity
{
    [Serializable]
    [XmlType("MapTreasure.Configuration")]
    public new class Configuration : EntityConfiguration
    {
        public int goldCapacity = 500;
    }

    public bool pickedUpByHero = false;

    public new Configuration GetCfg()
    {
        return cfg as Configuration;
    }

    public override void ApplyState(Entity other)
    {
        var otherTreasure = other as MapTreasure;

        if (otherTreasure != null)
        {
            pickedUpByHero = otherTreasure.pickedUpByHero;
        }
    }
}
