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

        public GameObject(string name) : this(name, false) { }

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
        /// <summary>
        /// Any layer number is stored in this stub, unlike Unity, which only accepts layers 0 to
        /// 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any tag string is stored and null becomes "Untagged", unlike Unity, which rejects a tag
        /// that is not defined in the project.
        /// </summary>
        public string tag { get { return _tag; } set { _tag = value ?? "Untagged"; } }
        public bool CompareTag(string tag) => _tag == tag;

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
            // In the engine version of this call an object's own flag made it active, so a subtree made active
            // under an inactive parent was active. Here activity follows the parents: they are made active
            // themselves first, their other children keeping their own flags.
            if (state)
            {
                var parents = new List<GameObject>();
                for (Transform p = _transform._parent; (object)p != null; p = p._parent) parents.Insert(0, p.gameObject);
                foreach (GameObject parent in parents) parent.SetActive(true);
            }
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

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public T[] GetComponents<T>() => Engine.ToArray<T>(Engine.Collect(this, typeof(T), false, false));

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            List<Component> l = Engine.Collect(this, type, true, includeInactive);
            return l.Count > 0 ? l[0] : null;
        }
        public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T), false);

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Engine.ToArray<T>(Engine.Collect(this, typeof(T), true, includeInactive));

        // ---- legacy shortcuts ----
        public Animation animation => GetComponent<Animation>();

        // ---- find ----
        public static GameObject Find(string name) => Engine.FindGameObject(name);
    }
}
