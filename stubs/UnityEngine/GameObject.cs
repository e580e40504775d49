// Stand-in for the engine's GameObject: a named, tagged object holding components, with active state and Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _isAsset;
        internal bool _dontDestroyOnLoad;
        private Transform _transform;
        private string _tag = "Untagged";

        public GameObject() : this("New Game Object", false) { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool isAsset)
        {
            this.name = name ?? "";
            _isAsset = isAsset;
            _transform = new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            if (!isAsset) Engine.RegisterObject(this);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public int layer { get; set; }
        public string tag { get { return _tag; } set { _tag = value ?? "Untagged"; } }
        public bool CompareTag(string tag) => _tag == tag;
        public bool isStatic { get; set; }

        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy
        {
            get
            {
                if (_destroyed) return false;
                Transform p = _transform._parent;
                return _activeSelf && ((object)p == null || p.gameObject.activeInHierarchy);
            }
        }

        [Obsolete("use SetActive / activeSelf")]
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            Engine.ChangeActive(this, () => _activeSelf = value);
        }

        [Obsolete("use SetActive on each object")]
        public void SetActiveRecursively(bool state)
        {
            Engine.ChangeActive(this, () => SetSelfRecursive(_transform, state));
        }

        private static void SetSelfRecursive(Transform t, bool state)
        {
            t.gameObject._activeSelf = state;
            foreach (Transform c in t._children.ToArray()) SetSelfRecursive(c, state);
        }

        // ---- components ----
        public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType, true);
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(string className) => AddComponent(Engine.FindType(className));

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(string type)
        {
            foreach (Component c in _components) if (Engine.TypeMatchesName(c.GetType(), type)) return c;
            return null;
        }

        public Component[] GetComponents(Type type) => Engine.ToArray<Component>(Engine.Collect(this, type, false, false), type);
        public T[] GetComponents<T>() => Engine.ToArray<T>(Engine.Collect(this, typeof(T), false, false), typeof(T));
        public void GetComponents<T>(List<T> results) { results.Clear(); foreach (Component c in Engine.Collect(this, typeof(T), false, false)) results.Add((T)(object)c); }

        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            List<Component> l = Engine.Collect(this, type, true, includeInactive);
            return l.Count > 0 ? l[0] : null;
        }
        public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T), false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren(type, false);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) => Engine.ToArray<Component>(Engine.Collect(this, type, true, includeInactive), type);
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Engine.ToArray<T>(Engine.Collect(this, typeof(T), true, includeInactive), typeof(T));
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); foreach (Component c in Engine.Collect(this, typeof(T), true, includeInactive)) results.Add((T)(object)c); }
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);

        // ---- messages ----
        public void SendMessage(string methodName) => Engine.SendMessage(this, methodName, null, false, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => Engine.SendMessage(this, methodName, value, true, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => Engine.SendMessage(this, methodName, null, false, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => Engine.SendMessage(this, methodName, value, true, options);
        public void BroadcastMessage(string methodName) => Engine.BroadcastMessage(this, methodName, null, false, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object parameter) => Engine.BroadcastMessage(this, methodName, parameter, true, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => Engine.BroadcastMessage(this, methodName, null, false, options);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => Engine.BroadcastMessage(this, methodName, parameter, true, options);

        // ---- legacy shortcuts ----
        public Renderer renderer => GetComponent<Renderer>();
        public Animation animation => GetComponent<Animation>();
        public Camera camera => GetComponent<Camera>();
        public Collider collider => GetComponent<Collider>();
        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public Light light => GetComponent<Light>();
        public AudioSource audio => GetComponent<AudioSource>();
        public ParticleSystem particleSystem => GetComponent<ParticleSystem>();

        // ---- find ----
        public static GameObject Find(string name) => Engine.FindGameObject(name);
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject g in Engine.LiveObjects()) if (g.activeInHierarchy && g._tag == tag) return g;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> r = new List<GameObject>();
            foreach (GameObject g in Engine.LiveObjects()) if (g.activeInHierarchy && g._tag == tag) r.Add(g);
            return r.ToArray();
        }
    }
}
