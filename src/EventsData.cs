using System;
using UnityEngine;

public class EventsData : Entity
{
    [Serializable]
    [System.Xml.Serialization.XmlType("EventsData.Configuration")]
    public class Configuration : EntityConfiguration
    {
    }

    public string lastEventId;
    public GameEventSpecific.SaveData specificData;
}
