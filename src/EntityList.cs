using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The entities of a context. Filters made on the list (EntityClassFilter) are kept up to date
/// as entities are added, removed or report a state change.
/// </summary>
public class EntityList
{
    private List<Entity> _entities = new List<Entity>();
    private List<IEntityFilter> _filters = new List<IEntityFilter>();

    /// <summary>
    /// A filter the list keeps in step with its entities.
    /// </summary>
    public interface IEntityFilter
    {
        void Check(Entity entity);
        void Drop(Entity entity);
        void Reset(IEnumerable<Entity> entities);
    }

    public void Add<T>(T entity) where T : Entity
    {
        _entities.Add(entity);
        entity.SetList(this);
        _filters.ForEach(f => f.Check(entity));
    }

    public void Remove<T>(T entity) where T : Entity
    {
        if (!_entities.Remove(entity))
            return;

        if (entity.GetList() == this)
            entity.SetList(null);
        _filters.ForEach(f => f.Drop(entity));
    }

    public void Clear()
    {
        _entities.ForEach(e => { if (e.GetList() == this) e.SetList(null); });
        _entities.Clear();
        _filters.ForEach(f => f.Reset(_entities));
    }

    /// <summary>
    /// Checks the entity against every filter again after its state changed.
    /// </summary>
    public void UpdateFilters(Entity entity)
    {
        if (_entities.Contains(entity))
            _filters.ForEach(f => f.Check(entity));
    }

    public void AddFilter(IEntityFilter filter)
    {
        _filters.Add(filter);
        filter.Reset(_entities);
    }

    public List<Entity> GetAll()
    {
        return _entities;
    }

    /// <summary>
    /// The first entity of exactly type T, or null.
    /// </summary>
    public T Get<T>() where T : Entity
    {
        return _entities.FirstOrDefault(e => e.GetType() == typeof(T)) as T;
    }

    /// <summary>
    /// The entity of exactly type T with the id, or null.
    /// </summary>
    public T Get<T>(string id) where T : Entity
    {
        return _entities.FirstOrDefault(e => e.GetType() == typeof(T) && e.id == id) as T;
    }

    /// <summary>
    /// The entity with the id that is a T or derives from it, or null.
    /// </summary>
    public T GetLooseType<T>(string id) where T : Entity
    {
        return _entities.OfType<T>().FirstOrDefault(e => e.id == id);
    }

    /// <summary>
    /// Every entity that is a T or derives from it.
    /// </summary>
    public List<T> GetAllOfType<T>() where T : Entity
    {
        return _entities.OfType<T>().ToList();
    }

    /// <summary>
    /// The first T whose tags include all the given ones, or null.
    /// </summary>
    public T FindEntityByTags<T>(params string[] tags) where T : Entity
    {
        return _entities.OfType<T>().FirstOrDefault(e => e.HasTags(tags));
    }

    public List<T> FindEntitiesByTags<T>(params string[] tags) where T : Entity
    {
        return _entities.OfType<T>().Where(e => e.HasTags(tags)).ToList();
    }

    /// <summary>
    /// The T the inner entity lies in, found by the inner one's outterEntityId, or null.
    /// </summary>
    public T GetOutterEntity<T>(Entity inner) where T : Entity
    {
        if (inner == null || inner.outterEntityId == null)
            return null;

        return _entities.OfType<T>().FirstOrDefault(e => e.id == inner.outterEntityId);
    }
}
