using System;
using System.Xml.Serialization;

/// <summary>
/// A fight in a dungeon room: monsters prespawned before it, waves one after another, custom waves
/// for scripted combats, an optional boss, the loot settings and, in the tutorial, the tutorial
/// step it belongs to.
/// </summary>
public class CombatStage : DungeonStage
{
    /// <summary>
    /// A group of monsters: monstersMin to monstersMax of them (max excluded) taken in turn from
    /// the comma separated monstersEssential; monsterIds holds the ids rolled for the run.
    /// </summary>
    [Serializable]
    [XmlType("CombatStage.Spawn")]
    public class Spawn
    {
        public enum Objective
        {
            KillAll,
            TimeLimit
        }

        public string[] tags = new string[0];
        public string spawnPoint;
        public string monstersEssential;
        public int monstersMin;
        public int monstersMax;
        public float minDelaySec;
        public float maxDelaySec;
        public float delayBeforeSec;
        public Objective objective;
        /// <summary>
        /// For TimeLimit, the seconds.
        /// </summary>
        public string objectiveParam;

        [XmlIgnore]
        public string[] monsterIds;
    }

    /// <summary>
    /// The boss of the fight; preSpawn puts it into the room before the waves.
    /// </summary>
    [Serializable]
    public class Boss
    {
        public string bossId;
        public bool preSpawn;
        public string[] customAbilities;
        public float[] stageDurations;
        public int enragePeriod;
    }

    [Serializable]
    public class Loot
    {
    }

    /// <summary>
    /// The tutorial step the fight belongs to.
    /// </summary>
    [Serializable]
    public class DungeonTutorial
    {
        public Tutorial.Stage stage;
        public Tutorial.DungeonStage dungeonStage;
    }

    [Serializable]
    [XmlType("CombatStage.Configuration")]
    public new class Configuration : DungeonStage.Configuration
    {
        public Spawn[] preSpawns = new Spawn[0];
        public Spawn[] waves = new Spawn[0];
        public Spawn[] customWaves = new Spawn[0];
        public Boss boss;
        public Loot loot;
        public DungeonTutorial tutorial;
        public bool prespawnedMonstersWaitInjuring;
    }

    public new CombatStage.Configuration GetCfg()
    {
        return cfg as CombatStage.Configuration;
    }
}
