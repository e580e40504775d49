/*
 * Maps each entity configuration type to the entity type it builds, and uses that map both to
 * create entities and to XML-serialize lists of configurations. The static constructor fills the
 * map once, before any member runs, so every method sees the same registrations. Loading reads
 * text assets and saving writes files under Assets/Configs. Both pass the registered configuration
 * types as extra types so the serializer can handle derived configuration classes inside a
 * List<EntityConfiguration>. Application settings follow the same save and load pattern with their
 * own type list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Linq;
using UnityEngine;

public static class Factory
{
    /// <summary>
    /// Key is a configuration class and value is the entity class built from it; Add throws on a
    /// duplicate key, so each configuration type can be registered only once.
    /// </summary>
    private static Dictionary<Type, Type> cfg2entity;
    private static Type[] typesOfEntity;

    static Factory()
    {
        CreateCfg2EntityDictionary();
    }

    private static void CreateCfg2EntityDictionary()
    {
        cfg2entity = new Dictionary<Type, Type>();

        cfg2entity.Add(typeof(Token.Configuration), typeof(Token));
        cfg2entity.Add(typeof(Spawn.Configuration), typeof(Spawn));
        cfg2entity.Add(typeof(Trigger.Configuration), typeof(Trigger));
        cfg2entity.Add(typeof(Area.Configuration), typeof(Area));

        cfg2entity.Add(typeof(Map.Configuration), typeof(Map));
        cfg2entity.Add(typeof(MapMine.Configuration), typeof(MapMine));
        cfg2entity.Add(typeof(MapHero.Configuration), typeof(MapHero));
        cfg2entity.Add(typeof(MapTreasure.Configuration), typeof(MapTreasure));
        cfg2entity.Add(typeof(MapCity.Configuration), typeof(MapCity));
        cfg2entity.Add(typeof(MapEncounter.Configuration), typeof(MapEncounter));
        cfg2entity.Add(typeof(MapRegion.Configuration), typeof(MapRegion));
        cfg2entity.Add(typeof(MapBlocker.Configuration), typeof(MapBlocker));
        cfg2entity.Add(typeof(MapQuestTrigger.Configuration), typeof(MapQuestTrigger));
        cfg2entity.Add(typeof(MapDailyPortal.PortalConfiguration), typeof(MapDailyPortal));

        cfg2entity.Add(typeof(Dungeon.Configuration), typeof(Dungeon));
        cfg2entity.Add(typeof(DungeonCorridor.Configuration), typeof(DungeonCorridor));
        cfg2entity.Add(typeof(DungeonRoom.Configuration), typeof(DungeonRoom));
        cfg2entity.Add(typeof(DungeonEncounter.Configuration), typeof(DungeonEncounter));

        cfg2entity.Add(typeof(IntroStage.Configuration), typeof(IntroStage));
        cfg2entity.Add(typeof(CombatStage.Configuration), typeof(CombatStage));
        cfg2entity.Add(typeof(TransitionStage.Configuration), typeof(TransitionStage));
        cfg2entity.Add(typeof(RewardStage.Configuration), typeof(RewardStage));
        cfg2entity.Add(typeof(OutroStage.Configuration), typeof(OutroStage));

        cfg2entity.Add(typeof(Hero.Configuration), typeof(Hero));
        cfg2entity.Add(typeof(Item.Configuration), typeof(Item));
        cfg2entity.Add(typeof(RunicItem.Configuration), typeof(RunicItem));
		cfg2entity.Add(typeof(Box.Configuration), typeof(Box));

		cfg2entity.Add(typeof(PlayerData.Configuration), typeof(PlayerData));
        cfg2entity.Add(typeof(Tutorial.Configuration), typeof(Tutorial));

        cfg2entity.Add(typeof(MapPointer.Configuration), typeof(MapPointer));
        cfg2entity.Add(typeof(AnalyticsData.Configuration), typeof(AnalyticsData));
        cfg2entity.Add(typeof(Features.Configuration), typeof(Features));

        cfg2entity.Add(typeof(EventsData.Configuration), typeof(EventsData));

        // The order is all keys, then all values, then the four listed save-data types; no
        // de-duplication is done.
        typesOfEntity = cfg2entity.Keys.Concat(cfg2entity.Values).Concat(new Type[] {
            typeof(GlobalTimers.TimerData),
            typeof(MissionDifficulty),
            typeof(Mission.SaveData),
            typeof(GameEventSpecific.SaveData)
        }).ToArray(); 
    }

    public static Entity CreateEntityByConfiguration(EntityConfiguration cfg)
    {
        // Lookup uses the exact runtime type of cfg, so a subclass of a registered configuration
        // is not found and the dictionary indexer throws.
        Type type = cfg2entity[cfg.GetType()];
        if (type != null) 
        {
			// Activator.CreateInstance needs a public parameterless constructor on the entity
			// type; Configure runs right after so the entity is filled from cfg before it is
			// returned.
			Entity entity = (Entity) Activator.CreateInstance(type);
            entity.Configure(cfg);
            return entity;
        }
        throw new Exception(String.Format("Cannot create entity by configuration ({0})", cfg.GetType().FullName));
    }

    public static void SaveEntityConfigurationList(List<EntityConfiguration> list, string resourcePath)
    {
        // Passing every registered configuration type as an extra type lets the serializer write
        // each element under its own XmlType name, such as RunicItem.Configuration.
        XmlSerializer ser = new XmlSerializer(list.GetType(), cfg2entity.Keys.ToArray());
        // resourcePath is relative to the encounters folder and gets .xml appended, so "level1"
        // writes Assets/Configs/Encounters/level1.xml.
        TextWriter writer = new StreamWriter("Assets/Configs/Encounters/" + resourcePath + ".xml");
        ser.Serialize(writer, list);
        writer.Close();
    }

    public static void LoadEntityConfigurationList(out List<EntityConfiguration> list, string resourcePath)
    {
        StringReader sr = null;

        TextAsset asset = AssetBundlesUtils.LoadXmlTextAsset(App.configsEncountersPath + resourcePath);

        if (null == asset)
        {
            // When no asset is found under the encounters path, the same name is tried under the
            // general configs path.
            asset = AssetBundlesUtils.LoadXmlTextAsset(App.configsPath + resourcePath);
        }

        sr = new StringReader(asset.text);

        XmlSerializer ser = new XmlSerializer(typeof(List<EntityConfiguration>), cfg2entity.Keys.ToArray());
        XmlTextReader reader = new XmlTextReader(sr);
        // A null XmlResolver keeps the reader from fetching external DTDs or entities referenced
        // by the asset text.
        reader.XmlResolver = null;
        list = (List<EntityConfiguration>)(ser.Deserialize(reader));
    }

    public static Type[] Types()
    {
        return typesOfEntity;
    }

    public static Dictionary<Type, Type> ConfigurationsDictionary()
    {
        // Returns the live dictionary, so a caller's changes affect later entity creation and
        // serialization.
        return cfg2entity;
    }

    //
    // App.Configuration
    //

    public static void SaveAppConfiguration(App.Configuration conf)
    {
        // Extra types come from App.Configuration.GetTypesList(), which must match the list used
        // in LoadAppConfiguration for a saved file to read back.
        XmlSerializer ser = new XmlSerializer(typeof(App.Configuration), App.Configuration.GetTypesList().ToArray());
        TextWriter writer = new StreamWriter("Assets/Configs/TextAssets/appConf.xml");
        ser.Serialize(writer, conf);
        writer.Close();
    }

    public static App.Configuration LoadAppConfiguration()
    {
        XmlSerializer ser = new XmlSerializer(typeof(App.Configuration), App.Configuration.GetTypesList().ToArray());
        // Loads the asset named appConf from App.configsPath; the save method writes appConf.xml
        // under Assets/Configs/TextAssets.
        string config = AssetBundlesUtils.LoadXmlTextAsset(App.configsPath + "appConf").text;
        XmlTextReader reader = new XmlTextReader(new StringReader(config));
        reader.XmlResolver = null;
        return (App.Configuration)ser.Deserialize(reader);
    }
}
