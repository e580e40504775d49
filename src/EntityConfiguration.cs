using System;
using System.Xml.Serialization;

/// <summary>
/// What an entity is built from: its id, the tags it is found by and the id of the entity it lies
/// inside. Each entity type nests its own Configuration derived from this one; the lists of them
/// are read from XML through Factory.
/// </summary>
[Serializable]
[XmlType("EntityConfiguration")]
public class EntityConfiguration
{
    public string id;
    public string[] tags;
    public string outterEntityId;
}
