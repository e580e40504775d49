/*
 * Map region entity whose configuration adds a localized caption; GetCfg gives that typed
 * configuration.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

using Zenmetor.Localization;

public class MapRegion : MapEntity
{
    [Serializable]
    [XmlType("MapRegion.Configuration")]
    public new class Configuration : EntityConfiguration
    {
        public LocalizedString regionCaption;
    }

    public new Configuration GetCfg()
    {
        return cfg as Configuration;
    }
}
