using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A list of objects of different types, looked up by type: a context's processes or actions.
/// </summary>
public class MultiTypedList<T> where T : class
{
    private List<T> _items = new List<T>();

    public void Add(T item)
    {
        _items.Add(item);
    }

    /// <summary>
    /// The first item that is a U, or null when there is none.
    /// </summary>
    public U Get<U>() where U : class, T
    {
        return _items.OfType<U>().FirstOrDefault();
    }

    /// <summary>
    /// A copy, so the list may change while the caller goes through it.
    /// </summary>
    public List<T> GetAll()
    {
        return new List<T>(_items);
    }

    public void Remove(T item)
    {
        _items.Remove(item);
    }

    public void Clear()
    {
        _items.Clear();
    }
}
