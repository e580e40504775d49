using System;
using System.Xml.Serialization;

/// <summary>
/// Moving the party on to targetRoomId, directly or through the corridor (with its mini game when hasMiniGame is set).
/// </summary>
public class TransitionStage : DungeonStage
{
    [Serializable]
    [XmlType("TransitionStage.Configuration")]
    public new class Configuration : DungeonStage.Configuration
    {
        public string targetRoomId;
        public bool isDirectTransition;
        public bool hasMiniGame;
    }

    public new TransitionStage.Configuration GetCfg()
    {
        return cfg as TransitionStage.Configuration;
    }
}
