/*
 * Pools reusable objects, one stack per runtime type, behind a lazily created singleton. New<T>
 * finds or adds the Entry for typeof(T), then pops an idle instance and re-runs its Create with
 * the arguments, or builds a new one if none is idle. Delete runs the object's Destroy and pushes
 * it onto the Entry for obj.GetType(), so it rejoins New's pool only when T is the exact runtime
 * type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ObjectCache {

    Dictionary<Type, Entry> _objects = new Dictionary<Type, Entry> ();
    protected class Entry {

        protected Type _type;
        protected Stack<ICachedObject> _objects = new Stack<ICachedObject> ();

        public Entry (Type type) {
            _type = type;
        }

        public ICachedObject Create (params object[] args) {

            if (_objects.Count > 0) {
                ICachedObject obj = _objects.Pop ();
                obj.Create (args);
                return obj;
            }

            // Reached only when the stack is empty; args must match a constructor of the type,
            // otherwise Activator throws.
            return (ICachedObject)Activator.CreateInstance (_type, args);
        }

        public void Destroy (ICachedObject obj) {
            obj.Destroy ();
            _objects.Push (obj);
        }

        public void ReleaseRefs () {
            // Only idle objects are dropped; the entry stays and refills on later deletes.
            _objects.Clear ();
        }
    }

    static ObjectCache _instance = null;
    public static ObjectCache Instance () {
        if (_instance == null) {
            _instance = new ObjectCache ();
        }
        return _instance;
    }

    void EnsureEntryIsPresent (Type type) {
        Entry e = null;
        if (!_objects.TryGetValue (type, out e)) {
            _objects [type] = new Entry (type);
        }
    }

    //Reuses a cached instance of T and calls Create on it, or constructs a new one with the given arguments.
    public static T New<T> (params object[] args) {
        Type type = typeof(T);
        return (T)Instance ().Instantiate (type, args);
    }

    //Destroys the object and keeps it for reuse.
    public static void Delete (ICachedObject obj) {
        Instance ().Destroy (obj);
    }

    ICachedObject Instantiate (Type type, params object[] args) {
        EnsureEntryIsPresent (type);
        return _objects [type].Create (args);
    }

    void Destroy (ICachedObject obj) {
        Type t = obj.GetType ();
        EnsureEntryIsPresent (t);
        _objects [t].Destroy (obj);
    }

    ///Helps garbage collection for memory cleanup.
    public void Clear () {
        foreach (Entry e in _objects.Values) {
            e.ReleaseRefs ();
        }
    }
}
