using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Live view of the entities of one class in an EntityList, optionally narrowed by a predicate.
/// Get returns the kept list itself, so callers that add or remove entities while iterating copy
/// it first.
/// </summary>
public class EntityClassFilter<T> : IEnumerable<T>, EntityList.IEntityFilter where T : Entity
{
    private List<T> _items = new List<T>();
    private Func<T, bool> _predicate;

    public EntityClassFilter(EntityList list) : this(list, null)
    {
    }

    public EntityClassFilter(EntityList list, Func<T, bool> predicate)
    {
        _predicate = predicate;
        list.AddFilter(this);
    }

    public List<T> Get()
    {
        return _items;
    }

    public bool Contains(T entity)
    {
        return _items.Contains(entity);
    }

    public IEnumerator<T> GetEnumerator()
    {
        return _items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    void EntityList.IEntityFilter.Check(Entity entity)
    {
        T typed = entity as T;
        if (typed == null)
            return;

        bool fits = _predicate == null || _predicate(typed);
        bool kept = _items.Contains(typed);

        if (fits && !kept)
            _items.Add(typed);
        else if (!fits && kept)
            _items.Remove(typed);
    }

    void EntityList.IEntityFilter.Drop(Entity entity)
    {
        T typed = entity as T;
        if (typed != null)
            _items.Remove(typed);
    }

    void EntityList.IEntityFilter.Reset(IEnumerable<Entity> entities)
    {
        _items.Clear();
        foreach (Entity e in entities)
            ((EntityList.IEntityFilter)this).Check(e);
    }
}
