using System;
using System.Xml.Serialization;

/// <summary>
/// Base of the stages an encounter runs through (intro, combat, transition, reward, outro); the
/// stages of an encounter are tagged with its id and run in ascending zOrderInQueue.
/// </summary>
public class DungeonStage : Entity
{
    [Serializable]
    [XmlType("DungeonStage.Configuration")]
    public new class Configuration : EntityConfiguration
    {
        public float zOrderInQueue;
    }

    public DungeonStage.Configuration GetCfg()
    {
        return cfg as DungeonStage.Configuration;
    }
}
