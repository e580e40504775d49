using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Builds the map context's entities from its configurations and moves their state in and out of
/// the save.
/// </summary>
public static class MapBuilder
{
    /// <summary>
    /// Name of the map's configuration list, as the map scene "GlobalMap" is exported.
    /// </summary>
    private const string MAP_CONFIGURATION = "GlobalMap";

    /// <summary>
    /// Reads the configurations of the map's entities (Factory looks in the encounters folder,
    /// then in the configs folder).
    /// </summary>
    public static void LoadMapConfiguration(MapContext ctx)
    {
        Factory.LoadEntityConfigurationList(out ctx.configurations, MAP_CONFIGURATION);
    }

    /// <summary>
    /// A fresh entity list with one entity for each configuration of the map.
    /// </summary>
    public static void SetDefaultMapEntities(MapContext ctx)
    {
        ctx.entities = new EntityList();
        foreach (var conf in ctx.configurations)
            ctx.entities.Add(Factory.CreateEntityByConfiguration(conf));

        ctx.Handle_MapEntitiesReload();
    }

    /// <summary>
    /// Builds the default entities and gives each the saved state of the saved entity with the
    /// same id and type; saved entities the map no longer has are dropped. False when nothing was
    /// saved.
    /// </summary>
    public static bool ConfigurateEntities(MapContext ctx, List<Entity> saved)
    {
        if (saved == null)
            return false;

        SetDefaultMapEntities(ctx);

        foreach (var savedEntity in saved)
        {
            Entity entity = ctx.entities.GetAll().FirstOrDefault(e => e.id == savedEntity.id && e.GetType() == savedEntity.GetType());
            if (entity != null)
                entity.ApplyState(savedEntity);
        }

        ctx.Handle_MapEntitiesReload();
        return true;
    }

    /// <summary>
    /// The entities to save: all but those marked not to be saved.
    /// </summary>
    public static void GetMapSave(MapContext ctx, out List<Entity> list)
    {
        list = ctx.entities.GetAll().Where(e => e.shouldSerialize).ToList();
    }
}
