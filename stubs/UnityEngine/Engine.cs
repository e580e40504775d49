// Stand-in for the engine's native core: the object registry, the life cycle called by name, messages, cloning and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        private static readonly List<GameObject> s_objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        private static readonly List<KeyValuePair<Object, float>> s_pendingDestroy = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>>[] s_methods = { new Dictionary<Type, Dictionary<string, MethodInfo>>(), new Dictionary<Type, Dictionary<string, MethodInfo>>() };

        private const BindingFlags AllInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // ---------------- registry ----------------
        internal static void RegisterObject(GameObject go) => s_objects.Add(go);

        internal static List<GameObject> LiveObjects()
        {
            List<GameObject> r = new List<GameObject>(s_objects.Count);
            foreach (GameObject g in s_objects) if (!g._destroyed) r.Add(g);
            return r;
        }

        internal static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> r = new List<MonoBehaviour>(s_behaviours.Count);
            foreach (MonoBehaviour b in s_behaviours) if (!b._destroyed) r.Add(b);
            return r;
        }

        internal static List<GameObject> Roots()
        {
            List<GameObject> r = new List<GameObject>();
            foreach (GameObject g in s_objects) if (!g._destroyed && (object)g.transform._parent == null) r.Add(g);
            return r;
        }

        private static void Compact()
        {
            s_objects.RemoveAll(g => g._destroyed);
            s_behaviours.RemoveAll(b => b._destroyed);
        }

        // ---------------- components ----------------
        internal static Component AddComponent(GameObject go, Type type, bool runLifeCycle)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + (type != null ? type.Name : "null"));
                return null;
            }
            if (type == typeof(Transform)) return go.transform;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && rc.m_Type0 != typeof(Transform) && (object)go.GetComponent(rc.m_Type0) == null) AddComponent(go, rc.m_Type0, runLifeCycle);
            Component c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = go;
            go._components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if ((object)mb != null)
            {
                if (!go._isAsset) s_behaviours.Add(mb);
                if (runLifeCycle && !go._isAsset && go.activeInHierarchy) Activate(mb);
            }
            return c;
        }

        /// <summary>Components of the given type on the object and, as asked, its children (pre-order).</summary>
        internal static List<Component> Collect(GameObject go, Type type, bool children, bool includeInactive)
        {
            List<Component> r = new List<Component>();
            if (children) CollectChildren(go, type, includeInactive, r);
            else AddMatching(go, type, r);
            return r;
        }

        private static void CollectChildren(GameObject go, Type type, bool includeInactive, List<Component> r)
        {
            if (!includeInactive && !go.activeInHierarchy && !go._isAsset) return;
            AddMatching(go, type, r);
            foreach (Transform c in go.transform._children) CollectChildren(c.gameObject, type, includeInactive, r);
        }

        private static void AddMatching(GameObject go, Type type, List<Component> r)
        {
            foreach (Component c in go._components) if (!c._destroyed && type.IsInstanceOfType(c)) r.Add(c);
        }

        internal static T[] ToArray<T>(List<Component> list)
        {
            T[] r = new T[list.Count];
            for (int i = 0; i < list.Count; i++) r[i] = (T)(object)list[i];
            return r;
        }

        // ---------------- life cycle ----------------
        internal static void Activate(MonoBehaviour mb)
        {
            if (mb._destroyed) return;
            if (!mb._awoken)
            {
                mb._awoken = true;
                CallMessage(mb, "Awake");
                if (mb._destroyed || !mb.gameObject.activeInHierarchy) return;
            }
            if (mb._enabled && !mb._onEnableCalled)
            {
                mb._onEnableCalled = true;
                CallMessage(mb, "OnEnable");
            }
        }

        internal static void Deactivate(MonoBehaviour mb)
        {
            if (!mb._onEnableCalled) return;
            mb._onEnableCalled = false;
            CallMessage(mb, "OnDisable");
        }

        private static void Subtree(Transform t, List<GameObject> into)
        {
            into.Add(t.gameObject);
            foreach (Transform c in t._children) Subtree(c, into);
        }

        /// <summary>Applies a change that may switch objects of the subtree on or off, then runs OnEnable / OnDisable as the engine does.</summary>
        internal static void ChangeActive(GameObject root, Action change)
        {
            List<GameObject> subtree = new List<GameObject>();
            Subtree(root.transform, subtree);
            bool[] before = new bool[subtree.Count];
            for (int i = 0; i < subtree.Count; i++) before[i] = subtree[i].activeInHierarchy;
            change();
            if (root._isAsset) return;
            for (int i = 0; i < subtree.Count; i++)
            {
                GameObject g = subtree[i];
                bool after = g.activeInHierarchy;
                if (before[i] == after) continue;
                foreach (Component c in g._components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if ((object)mb == null || mb._destroyed) continue;
                    if (after) { if (g.activeInHierarchy) Activate(mb); }
                    else { Deactivate(mb); Scheduler.Stop(mb, co => true); }
                }
            }
        }

        // ---------------- calling by name ----------------
        private static MethodInfo FindMethod(Type type, string name, bool withArg)
        {
            Dictionary<string, MethodInfo> byName;
            if (!s_methods[withArg ? 1 : 0].TryGetValue(type, out byName)) s_methods[withArg ? 1 : 0][type] = byName = new Dictionary<string, MethodInfo>();
            MethodInfo m;
            if (byName.TryGetValue(name, out m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                MethodInfo best = null;
                foreach (MethodInfo mi in t.GetMethods(AllInstance))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                    int n = mi.GetParameters().Length;
                    if (n > 1) continue;
                    if (best == null || (withArg ? n == 1 : n == 0)) best = mi;
                }
                if (best != null) { m = best; break; }
            }
            byName[name] = m;
            return m;
        }

        private static object Invoke(MonoBehaviour target, MethodInfo m, object value)
        {
            object[] args = m.GetParameters().Length == 1 ? new[] { value } : null;
            try
            {
                return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e, target);
                if (EngineLoop.RethrowExceptions) throw;
                return null;
            }
        }

        /// <summary>A life-cycle message: Start may be a coroutine.</summary>
        internal static void CallMessage(MonoBehaviour target, string name)
        {
            MethodInfo m = FindMethod(target.GetType(), name, false);
            if (m == null) return;
            object r = Invoke(target, m, null);
            IEnumerator e = r as IEnumerator;
            if (e != null && !target._destroyed) target.StartCoroutine(e);
        }

        internal static void Deliver(GameObject go, string name, object value, bool withArg)
        {
            foreach (Component c in go._components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb == null || mb._destroyed) continue;
                MethodInfo m = FindMethod(mb.GetType(), name, withArg);
                if (m == null) continue;
                object r = Invoke(mb, m, value);
                IEnumerator e = r as IEnumerator;
                if (e != null) mb.StartCoroutine(e);
            }
        }

        internal static void SendToAll(string name, object value)
        {
            foreach (GameObject g in LiveObjects()) if (g.activeInHierarchy) Deliver(g, name, value, value != null);
        }

        // ---------------- find ----------------
        internal static GameObject FindGameObject(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rootOnly = name[0] == '/';
            string[] parts = (rootOnly ? name.Substring(1) : name).Split('/');
            // An active object named as the path ends whose parents are named as the path goes, so that of
            // children sharing a name the active one is found.
            foreach (GameObject g in LiveObjects())
            {
                if (!g.activeInHierarchy || g.name != parts[parts.Length - 1]) continue;
                Transform t = g.transform;
                int i = parts.Length - 2;
                for (; i >= 0; i--)
                {
                    t = t._parent;
                    if ((object)t == null || t.gameObject.name != parts[i]) break;
                }
                if (i < 0 && (!rootOnly || (object)t._parent == null)) return g;
            }
            return null;
        }

        internal static Object[] FindObjects(Type type, bool includeInactive)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject g in LiveObjects())
            {
                if (!includeInactive && !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) found.Add(g);
                foreach (Component c in g._components) if (!c._destroyed && type.IsInstanceOfType(c)) found.Add(c);
            }
            Object[] r = typeof(Object).IsAssignableFrom(type) ? (Object[])Array.CreateInstance(type, found.Count) : new Object[found.Count];
            for (int i = 0; i < found.Count; i++) r[i] = found[i];
            return r;
        }

        // ---------------- cloning ----------------
        internal static Object Clone(Object original)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject;
            Component srcComp = original as Component;
            if ((object)srcGo == null && (object)srcComp != null) srcGo = srcComp.gameObject;
            if ((object)srcGo == null)
            {
                return (Object)CloneAsset(original);
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneHierarchy(srcGo, map);
            clone.name = srcGo.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> kv in map)
            {
                Component src = kv.Key as Component;
                if ((object)src == null || src is Transform) continue;
                CopyFields(src, (Component)kv.Value, map);
                if (src is Behaviour sb) ((Behaviour)kv.Value)._enabled = sb._enabled;
                kv.Value.OnCloned();
            }
            if (clone.activeInHierarchy)
            {
                List<GameObject> all = new List<GameObject>();
                Subtree(clone.transform, all);
                foreach (GameObject g in all)
                    foreach (Component c in g._components.ToArray())
                        if (c is MonoBehaviour mb && g.activeInHierarchy) Activate(mb);
            }
            return (object)srcComp != null ? map[srcComp] : clone;
        }

        private static object CloneAsset(Object original)
        {
            // In this stub a copy of a non-GameObject object shares its arrays, lists and other
            // reference-typed fields with the original, unlike Unity, which gives the instance its
            // own copy of the serialized data.
            Object copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
            copy._instanceId = NewId();
            copy._destroyed = false;
            copy.name = original.name + "(Clone)";
            copy.OnCloned();
            return copy;
        }

        private static int NewId() => new Object().GetInstanceID();

        private static GameObject CloneHierarchy(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject dst = new GameObject(src.name, false);
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst._activeSelf = src._activeSelf;
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.hideFlags = src.hideFlags;
            Transform srcTransform = src.transform, dstTransform = dst.transform;
            // The clone is placed at the root but takes the source's local position, rotation and
            // scale, so for a source that has a parent it lands at other world coordinates, unlike
            // Unity, which keeps the original's world position and rotation.
            dstTransform._localPosition = srcTransform._localPosition;
            dstTransform._localRotation = srcTransform._localRotation;
            dstTransform._localScale = srcTransform._localScale;
            foreach (Component c in src._components)
            {
                if (c is Transform || c._destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy._gameObject = dst;
                dst._components.Add(copy);
                MonoBehaviour mb = copy as MonoBehaviour;
                if ((object)mb != null) s_behaviours.Add(mb);
                map[c] = copy;
            }
            foreach (Transform child in srcTransform._children)
            {
                if (child.gameObject._destroyed) continue;
                GameObject childCopy = CloneHierarchy(child.gameObject, map);
                childCopy.transform._parent = dstTransform;
                dstTransform._children.Add(childCopy.transform);
            }
            return dst;
        }

        /// <summary>Copies the serialized state: public and [SerializeField] fields of game types, every field of engine types; references inside the copied hierarchy point to the copies.</summary>
        private static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            Assembly engine = typeof(Object).Assembly;
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                bool engineType = t.Assembly == engine;
                foreach (FieldInfo f in t.GetFields(AllInstance))
                {
                    if (f.IsInitOnly || f.IsLiteral) continue;
#pragma warning disable SYSLIB0050
                    if (!engineType)
                    {
                        if ((f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
#pragma warning restore SYSLIB0050
                        if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                        if (!IsSerializable(f.FieldType)) continue;
                    }
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
            }
        }

        /// <summary>The field types the engine keeps in a copy: primitives, strings, enums, engine objects and values, [Serializable] types, and arrays / lists of them.</summary>
        private static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            // Jagged arrays and nested lists count as kept here, unlike Unity, which does not
            // serialize an array or list whose elements are themselves arrays or lists.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(t.GetGenericArguments()[0]);
            if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t);
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            Object o = value as Object;
            if ((object)o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
            Array arr = value as Array;
            if (arr != null && arr.Rank == 1)
            {
                Array copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(Remap(arr.GetValue(i), map), i);
                return copy;
            }
            Type vt = value.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList src = (IList)value;
                IList copy = (IList)Activator.CreateInstance(vt);
                foreach (object item in src) copy.Add(Remap(item, map));
                return copy;
            }
            if (!vt.IsValueType && vt.Assembly != typeof(object).Assembly && vt.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(vt)) return CopySerializable(value, map);
            return value;
        }

        /// <summary>A copy of an object of a [Serializable] class, which the engine keeps by value: each copy of a component
        /// holds its own, with the fields the engine keeps (every field of engine types) copied the same way.</summary>
        private static object CopySerializable(object value, Dictionary<Object, Object> map)
        {
            Type vt = value.GetType();
            object copy = Activator.CreateInstance(vt, true);
            Assembly engine = typeof(Object).Assembly;
            for (Type t = vt; t != null && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == engine;
                foreach (FieldInfo f in t.GetFields(AllInstance))
                {
                    if (f.IsLiteral) continue;
                    if (!engineType)
                    {
#pragma warning disable SYSLIB0050
                        if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
#pragma warning restore SYSLIB0050
                        if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                        if (!IsSerializable(f.FieldType)) continue;
                    }
                    f.SetValue(copy, Remap(f.GetValue(value), map));
                }
            }
            return copy;
        }

        // ---------------- destruction ----------------
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (Object.IsNull(obj)) return;
            s_pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
        }

        /// <summary>Runs the destroys that are due (end of frame); destroys asked for meanwhile run too.</summary>
        internal static void ProcessDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                List<KeyValuePair<Object, float>> due = new List<KeyValuePair<Object, float>>();
                for (int i = s_pendingDestroy.Count - 1; i >= 0; i--)
                    if (s_pendingDestroy[i].Value <= Time.time) { due.Insert(0, s_pendingDestroy[i]); s_pendingDestroy.RemoveAt(i); }
                if (due.Count == 0) break;
                foreach (KeyValuePair<Object, float> kv in due) DestroyNow(kv.Key);
            }
            Compact();
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            GameObject go = obj as GameObject;
            if ((object)go != null) { DestroyGameObject(go); return; }
            Component c = obj as Component;
            if ((object)c != null)
            {
                if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb != null)
                {
                    Deactivate(mb);
                    if (mb._awoken) CallMessage(mb, "OnDestroy");
                    Scheduler.Stop(mb, co => true);
                }
                c._gameObject._components.Remove(c);
                c._destroyed = true;
                return;
            }
            obj._destroyed = true;
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<GameObject> all = new List<GameObject>();
            Subtree(go.transform, all);
            foreach (GameObject g in all)
                foreach (Component c in g._components.ToArray())
                    if (c is MonoBehaviour mb && !mb._destroyed) Deactivate(mb);
            foreach (GameObject g in all)
                foreach (Component c in g._components.ToArray())
                    if (c is MonoBehaviour mb && !mb._destroyed && mb._awoken) CallMessage(mb, "OnDestroy");
            Transform p = go.transform._parent;
            if ((object)p != null) { p._children.Remove(go.transform); go.transform._parent = null; }
            foreach (GameObject g in all)
            {
                foreach (Component c in g._components)
                {
                    if (c is MonoBehaviour mb) Scheduler.Stop(mb, co => true);
                    c._destroyed = true;
                }
                g._destroyed = true;
            }
        }

        // ---------------- levels ----------------
        internal static void UnloadScene()
        {
            foreach (GameObject g in Roots()) if (!g._dontDestroyOnLoad) DestroyNow(g);
            Compact();
        }

        internal static void ResetAll()
        {
            foreach (GameObject g in Roots()) DestroyNow(g);
            s_objects.Clear();
            s_behaviours.Clear();
            s_pendingDestroy.Clear();
        }
    }
}
