/*
 * Each test copies the project's layout files from Assets/Layouts into a new temporary folder and
 * points GAME_CONTENT_ROOT and the working directory at that copy. It then opens a layout through
 * LayoutExport, exports it under a target name and reads it back with
 * Factory.LoadEntityConfigurationList. The results are compared either as the serialized XML of
 * whole configurations or field by field. Dispose undoes the three settings and deletes the
 * folder, so nothing an export writes reaches the real project.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;

/// <summary>
/// The editor's export of the shipped layouts (Assets/Layouts) into a temporary project folder, read back as the
/// game reads entity configurations.
/// </summary>
public class ExportTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own folder under a fresh
    /// Guid.
    /// </summary>
    readonly string _root = Path.Combine(Path.GetTempPath(), "export-tests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Read before the constructor overwrites it, so Dispose can put back the earlier value;
    /// setting null there removes the variable when it was unset before.
    /// </summary>
    readonly string _contentRoot = Environment.GetEnvironmentVariable("GAME_CONTENT_ROOT");
    readonly string _directory = Directory.GetCurrentDirectory();

    public ExportTests()
    {
        string layouts = Path.Combine(Application.dataPath, "Layouts");
        Directory.CreateDirectory(Path.Combine(_root, "Assets", "Layouts"));
        // Created empty; the third test expects the export to write dungeon_example.xml into this
        // folder.
        Directory.CreateDirectory(Path.Combine(_root, "Assets", "Configs", "Encounters"));
        foreach (string file in Directory.GetFiles(layouts))
        {
            File.Copy(file, Path.Combine(_root, "Assets", "Layouts", Path.GetFileName(file)));
        }
        // Set only after the copy, so the export and load below work on the copy under _root,
        // where the third test looks for its file.
        Environment.SetEnvironmentVariable("GAME_CONTENT_ROOT", _root);
        Directory.SetCurrentDirectory(_root);
        // Reset after set-up, so engine state left by an earlier test class cannot leak into these
        // tests.
        EngineLoop.Reset();
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        Directory.SetCurrentDirectory(_directory);
        Environment.SetEnvironmentVariable("GAME_CONTENT_ROOT", _contentRoot);
        // The recursive delete removes the copied layouts together with everything the exports
        // wrote.
        Directory.Delete(_root, true);
    }

    static string Xml(EntityConfiguration cfg)
    {
        var writer = new StringWriter();
        // The serializer gets every type key of the factory's dictionary as an extra type, so
        // derived configurations serialize with their own fields. Comparing the strings then
        // compares every serialized field instead of object references.
        new XmlSerializer(typeof(EntityConfiguration), Factory.ConfigurationsDictionary().Keys.ToArray()).Serialize(writer, cfg);
        return writer.ToString();
    }

    [Theory]
    [InlineData("Layouts/Map", "GlobalMap")]
    [InlineData("Layouts/Dungeon", "dungeon_example")]
    public void AnExportedLayoutLoadsBackWithTheSameEntitiesAndFields(string layout, string target)
    {
        ConfigurationExporter exporter = LayoutExport.Open(layout);
        exporter.targetAssetPath = target;
        // The target must be set before Export, because the load below reads back by that same
        // name.
        exporter.Export();

        // What each editor exported (its ids are fixed once exported).
        List<EntityConfiguration> exported = exporter.GetComponentsInChildren<Transform>()
            .Select(t => t.GetComponent<ConfigurationEditor>()).Where(e => e != null)
            .Select(e => e.GetConfigurationForSerialize()).ToList();
        List<EntityConfiguration> loaded;
        Factory.LoadEntityConfigurationList(out loaded, target);

        // The sequences are compared element by element, so the loaded list must also keep the
        // order in which the editors were collected.
        Assert.Equal(exported.Select(Xml), loaded.Select(Xml));
    }

    [Fact]
    public void TheLayoutsFieldsReachTheGamesConfigurations()
    {
        LayoutExport.Run("Layouts/Dungeon", "dungeon_example");
        List<EntityConfiguration> dungeon;
        Factory.LoadEntityConfigurationList(out dungeon, "dungeon_example");

        // Single() fails the test when the layout exports no spawn configuration or more than one.
        Spawn.Configuration spawn = dungeon.OfType<Spawn.Configuration>().Single();
        Assert.Equal("room_1", spawn.outterEntityId);
        Assert.Equal(new[] { "Wave", "E", "room_1", "dungeon_example" }, spawn.tags);
        Assert.Equal(new Vector3(14, 0, 0), spawn.location.position);
        Assert.Equal(1f, spawn.location.scale);
        CombatStage.Configuration combat = dungeon.OfType<CombatStage.Configuration>().Single();
        Assert.Equal("encounter_example", combat.outterEntityId);
        Assert.Equal(1f, combat.zOrderInQueue);
        Assert.Equal("E", combat.waves.Single().spawnPoint);
        Assert.Equal("goblin", combat.waves.Single().monstersEssential);
        Assert.Equal(3, combat.waves.Single().monstersMax);

        LayoutExport.Run("Layouts/Map", "GlobalMap");
        List<EntityConfiguration> map;
        Factory.LoadEntityConfigurationList(out map, "GlobalMap");

        Assert.Equal("IDS_MAP_CITY_1", map.OfType<MapCity.Configuration>().Single().cityCaption.id);
        Assert.Equal("battle_encounter_1", map.OfType<MapEncounter.Configuration>().Single().battleId);
        Token.Configuration cityToken = map.OfType<Token.Configuration>().Single(t => t.outterEntityId == "city_1");
        Assert.Equal("Map/Cities/City [city_1]/Token", cityToken.scenePath);
        Assert.Equal(new Vector3(-20, 0, -25), cityToken.location.position);
        Assert.Equal(6f, map.OfType<Trigger.Configuration>().Single().location.scale);
    }

    [Fact]
    public void APlaceholderIdGetsAGeneratedIdOnceAndASecondExportKeepsIt()
    {
        ConfigurationExporter exporter = LayoutExport.Open("Layouts/Dungeon");
        CombatStageEditor stage = exporter.GetComponentInChildren<CombatStageEditor>();
        // Before any export the editor still holds the placeholder id.
        Assert.Equal("<combat>", stage.entityId.id);
        exporter.targetAssetPath = "dungeon_example";

        exporter.Export();
        // Read straight after the first export, because that export writes the generated id back
        // into the editor.
        string generated = stage.entityId.id;
        List<EntityConfiguration> first;
        Factory.LoadEntityConfigurationList(out first, "dungeon_example");

        Assert.Matches("^combat_[0-9]{7}$", generated);
        Assert.Equal(generated, first.OfType<CombatStage.Configuration>().Single().id);

        exporter.Export();
        // The second export is checked in the raw file text, not through a fresh load.
        string second = File.ReadAllText(Path.Combine(_root, "Assets", "Configs", "Encounters", "dungeon_example.xml"));

        Assert.Equal(generated, stage.entityId.id);
        // The file must still hold the same id, so a second export does not generate a new one.
        Assert.Contains("<id>" + generated + "</id>", second);
    }
}
