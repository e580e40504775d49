using System;
using System.Xml.Serialization;

/// <summary>
/// Base of the game's objects kept in an EntityList. Configure builds one from its configuration;
/// the saved state is its public fields, the configuration itself is not saved and is bound again
/// after loading.
/// </summary>
[Serializable]
public class Entity
{
    public string id;
    public string[] tags;
    public string outterEntityId;

    [XmlIgnore]
    protected EntityConfiguration cfg;

    /// <summary>
    /// Entities made at run time that must not be written to the save clear this.
    /// </summary>
    [XmlIgnore]
    public bool shouldSerialize = true;

    private EntityList _list;

    /// <summary>
    /// Binds the configuration and takes id, tags and outer id from it.
    /// </summary>
    public virtual void Configure(EntityConfiguration cfg)
    {
        BindConfiguration(cfg);
        id = cfg.id;
        tags = cfg.tags;
        outterEntityId = cfg.outterEntityId;
    }

    /// <summary>
    /// Binds the configuration only, keeping the state the entity already has (e.g. loaded).
    /// </summary>
    public virtual void BindConfiguration(EntityConfiguration cfg)
    {
        this.cfg = cfg;
    }

    /// <summary>
    /// Takes the saved state of other. The base keeps no state beyond what Configure gives, so it
    /// takes nothing; entity types with saved state override it.
    /// </summary>
    public virtual void ApplyState(Entity other)
    {
    }

    /// <summary>
    /// Tells the list holding this entity that its filters must check it again.
    /// </summary>
    protected void StateChanged()
    {
        if (_list != null)
            _list.UpdateFilters(this);
    }

    internal void SetList(EntityList list)
    {
        _list = list;
    }

    internal EntityList GetList()
    {
        return _list;
    }

    internal bool HasTags(string[] wanted)
    {
        if (tags == null)
            return wanted.Length == 0;

        return Array.TrueForAll(wanted, t => Array.IndexOf(tags, t) >= 0);
    }
}
