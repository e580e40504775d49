using System;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// The visible object of an entity: a scene object found by its path, an instance of a prefab, or
/// a game object handed over at run time. BindToScene gets the object, RemoveFromScene lets it
/// go; position, rotation and visibility work on the bound object.
/// </summary>
public class Token : Entity
{
    public enum TokenType
    {
        /// <summary>An object of the loaded scene, found by scenePath.</summary>
        SceneObject,
        SpawnedFromPrefab,
        BindedToGameObject
    }

    [Serializable]
    [XmlType("Token.Configuration")]
    public new class Configuration : EntityConfiguration
    {
        public TokenType type;
        public string prefabPath;
        public string scenePath;
        public Location location;

        [XmlIgnore]
        public GameObject bindedGameObject;
    }

    /// <summary>
    /// Raised when the bound object is let go.
    /// </summary>
    public event System.Action OnDestroy;

    /// <summary>
    /// The object comes from GameObjectCache and goes back there on RemoveFromScene.
    /// </summary>
    [XmlIgnore]
    public bool preCached;

    private GameObject _go;
    private bool _interactive = true;

    public Token.Configuration GetCfg()
    {
        return cfg as Token.Configuration;
    }

    public TokenType type
    {
        get { return GetCfg().type; }
    }

    public void BindToScene()
    {
        var conf = GetCfg();
        switch (conf.type)
        {
            case TokenType.SpawnedFromPrefab:
                _go = AssetBundlesUtils.LoadAndInstantiatePrefab(conf.prefabPath);
                if (conf.location != null)
                {
                    _go.transform.position = conf.location.position;
                    _go.transform.rotation = Quaternion.Euler(0, conf.location.rotation, 0);
                    _go.transform.localScale = Vector3.one * conf.location.scale;
                }
                break;
            case TokenType.BindedToGameObject:
                _go = conf.bindedGameObject;
                break;
            default:
                _go = GameObject.Find(conf.scenePath);
                break;
        }
        if (_go != null && _position.HasValue)
            _go.transform.position = _position.Value;
        if (_go != null)
            _go.SetActive(_visible);
    }

    /// <summary>
    /// Objects the token made are destroyed (cached ones go back to the cache); scene objects and
    /// handed-over objects stay. OnDestroy is raised in every case.
    /// </summary>
    public void RemoveFromScene()
    {
        if (_go != null)
        {
            if (preCached)
                GameObjectCache.Destroy(_go);
            else if (GetCfg().type == TokenType.SpawnedFromPrefab)
                UnityEngine.Object.Destroy(_go);
        }
        _go = null;

        if (OnDestroy != null)
            OnDestroy();
    }

    public GameObject GetGameObject()
    {
        return _go;
    }

    public Transform GetTransform()
    {
        return _go != null ? _go.transform : null;
    }

    public Collider GetCollider()
    {
        return _go != null ? _go.GetComponentInChildren<Collider>() : null;
    }

    /// <summary>
    /// Half the object's uniform scale.
    /// </summary>
    public float GetRadius()
    {
        return _go.transform.localScale.x / 2f;
    }

    /// <summary>
    /// Where the bound object stands now.
    /// </summary>
    public Location GetLocation()
    {
        return new Location(_go.transform);
    }

    /// <summary>
    /// Set while no object is bound (the map sets the hero token from the save before its scene
    /// loads), it is kept and given to the object BindToScene binds.
    /// </summary>
    [XmlIgnore]
    public Vector3 position
    {
        get { return _go != null ? _go.transform.position : _position.GetValueOrDefault(); }
        set { _position = value; if (_go != null) _go.transform.position = value; }
    }

    private Vector3? _position;

    [XmlIgnore]
    public Quaternion rotation
    {
        get { return _go.transform.rotation; }
        set { _go.transform.rotation = value; }
    }

    /// <summary>
    /// Set while no object is bound, it is kept and given to the object BindToScene binds; a token
    /// is visible until it is hidden.
    /// </summary>
    [XmlIgnore]
    public bool visible
    {
        get { return _go != null ? _go.activeSelf : _visible; }
        set { _visible = value; if (_go != null) _go.SetActive(value); }
    }

    private bool _visible = true;

    /// <summary>
    /// Whether taps on the token are handled; the object's colliders follow it.
    /// </summary>
    [XmlIgnore]
    public bool interactive
    {
        get { return _interactive; }
        set
        {
            _interactive = value;
            if (_go != null)
                Array.ForEach(_go.GetComponentsInChildren<Collider>(), c => c.enabled = value);
        }
    }
}
