// Stand-in for the engine's legacy Animation, AnimationState and AnimationClip: states play for their clip's length in game time; their transform curves (local position and scale) move the objects, and the clip's events are sent at their times.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimationPlayMode { Queue = 1, Mix = 2 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

    /// <summary>An event a script places in a clip: at its time the named method is called on the scripts of the animation's object, with the string if there is one.</summary>
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
    }

    public class AnimationClip : Object
    {
        internal sealed class Binding
        {
            public string path;
            public Type type;
            public string property;
            public AnimationCurve curve;
        }

        /// <summary>An event in the clip: at its time the named method is called on the scripts of the animation's object, with the string if there is one.</summary>
        internal sealed class Event
        {
            public float time;
            public string function;
            public string parameter;
        }

        internal List<Binding> _bindings = new List<Binding>();
        internal List<Event> _events = new List<Event>();
        /// <summary>The length a prefab description gives the clip.</summary>
        internal float _length;

        public AnimationClip() { name = ""; }

        /// <summary>The length given to the clip, or the time of the last key of its curves if that is later.</summary>
        public float length
        {
            get
            {
                float l = _length;
                foreach (Binding b in _bindings) if (b.curve.length > 0) l = Math.Max(l, b.curve[b.curve.length - 1].time);
                return l;
            }
        }

        public void AddEvent(AnimationEvent evt) => _events.Add(new Event { time = evt.time, function = evt.functionName, parameter = evt.stringParameter });

        /// <summary>The clip's events; setting them replaces all of them.</summary>
        public AnimationEvent[] events
        {
            get { return _events.ConvertAll(e => new AnimationEvent { time = e.time, functionName = e.function, stringParameter = e.parameter }).ToArray(); }
            set { _events.Clear(); foreach (AnimationEvent e in value) AddEvent(e); }
        }

        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            _bindings.RemoveAll(b => b.path == relativePath && b.type == type && b.property == propertyName);
            if (curve != null) _bindings.Add(new Binding { path = relativePath ?? "", type = type, property = propertyName, curve = curve });
        }

        internal override void OnCloned() { _bindings = new List<Binding>(_bindings); _events = new List<Event>(_events); }

        /// <summary>Puts the transform curves (local position and scale) at the given time onto the objects under root.</summary>
        internal void Sample(Transform root, float time)
        {
            foreach (Binding b in _bindings)
            {
                if (b.type != typeof(Transform)) continue;
                Transform t = b.path.Length == 0 ? root : root.Find(b.path);
                if ((object)t == null) continue;
                int dot = b.property.LastIndexOf('.');
                if (dot < 0) continue;
                int axis = "xyz".IndexOf(b.property[dot + 1]);
                if (axis < 0) continue;
                float v = b.curve.Evaluate(time);
                string prop = b.property.Substring(0, dot);
                if (prop == "m_LocalPosition") { Vector3 p = t.localPosition; p[axis] = v; t.localPosition = p; }
                else if (prop == "m_LocalScale") { Vector3 s = t.localScale; s[axis] = v; t.localScale = s; }
            }
        }

        public WrapMode wrapMode { get; set; }
    }

    public class AnimationState
    {
        public string name { get; set; }
        public AnimationClip clip { get; internal set; }
        public bool enabled { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; }
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length => clip != null ? clip.length : 0f;
        public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
    }

    public class Animation : Behaviour, IEnumerable
    {
        private List<AnimationState> _states = new List<AnimationState>();
        private List<AnimationState> _queue = new List<AnimationState>();

        public AnimationClip clip { get; set; }
        public WrapMode wrapMode { get; set; }

        public AnimationState this[string name] => Find(name);

        private AnimationState Find(string name)
        {
            foreach (AnimationState s in _states) if (s.name == name) return s;
            return null;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationState s = Find(newName);
            if (s == null) { s = new AnimationState { name = newName }; _states.Add(s); }
            s.clip = clip;
            s.wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
        }

        public bool isPlaying
        {
            get { foreach (AnimationState s in _states) if (s.enabled) return true; return false; }
        }

        public bool IsPlaying(string name) { AnimationState s = Find(name); return s != null && s.enabled; }

        public bool Play(string animation) => Play(animation, PlayMode.StopSameLayer);
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState s = Find(animation);
            if (s == null) return false;
            foreach (AnimationState o in _states) if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) Stop(o);
            Start(s);
            return true;
        }

        /// <summary>The old call: Queue plays it when the others end, Mix plays it beside them, any other mode plays it alone.</summary>
        public bool Play(string animation, AnimationPlayMode mode)
        {
            switch (mode)
            {
                case AnimationPlayMode.Queue: return PlayQueued(animation) != null;
                case AnimationPlayMode.Mix:
                    AnimationState s = Find(animation);
                    if (s == null) return false;
                    Start(s);
                    return true;
                default: return Play(animation, PlayMode.StopAll);
            }
        }

        public AnimationState PlayQueued(string animation) => PlayQueued(animation, QueueMode.CompleteOthers, PlayMode.StopSameLayer);
        public AnimationState PlayQueued(string animation, QueueMode queue, PlayMode mode)
        {
            AnimationState s = Find(animation);
            if (s == null) return null;
            if (queue == QueueMode.PlayNow || !isPlaying) { Play(animation, mode); return s; }
            _queue.Add(s);
            return s;
        }

        public void Stop() { foreach (AnimationState s in _states) Stop(s); _queue.Clear(); }
        public void Stop(string name) { AnimationState s = Find(name); if (s != null) Stop(s); }
        /// <summary>Puts the poses of the enabled states at their current times onto the objects.</summary>
        public void Sample() { foreach (AnimationState s in _states) if (s.enabled) Apply(s); }

        private static void Start(AnimationState s) { s.enabled = true; s.time = 0f; s.weight = 1f; }
        private static void Stop(AnimationState s) { s.enabled = false; s.time = 0f; s.weight = 0f; }

        /// <summary>Moves the playing states on by the frame's game time and sends the events passed; a state that isn't looping stops at its end, then the queue goes on.</summary>
        internal void Advance(float dt)
        {
            if (!enabled) return;
            foreach (AnimationState s in _states)
            {
                if (!s.enabled) continue;
                float from = s.time;
                s.time += dt * s.speed;
                WrapMode mode = Apply(s);
                SendEvents(s, from, mode);
                if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever) continue;
                if (s.time >= s.length) Stop(s);
            }
            if (_queue.Count > 0 && !isPlaying)
            {
                AnimationState next = _queue[0];
                _queue.RemoveAt(0);
                Start(next);
            }
        }

        /// <summary>Puts the state's pose at its time (wrapped by its mode) onto the objects; returns the mode.</summary>
        private WrapMode Apply(AnimationState s)
        {
            WrapMode mode = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
            float len = s.length;
            float at = mode == WrapMode.Loop ? (len > 0f ? Mathf.Repeat(s.time, len) : 0f)
                : mode == WrapMode.PingPong ? (len > 0f ? Mathf.PingPong(s.time, len) : 0f)
                : Math.Min(s.time, len);
            if (s.clip != null) s.clip.Sample(transform, at);
            return mode;
        }

        /// <summary>Sends the clip's events whose times the state passed since the given time, each to the scripts of this object by its function name.</summary>
        private void SendEvents(AnimationState s, float from, WrapMode mode)
        {
            if (s.clip == null) return;
            float len = s.length;
            bool loop = (mode == WrapMode.Loop || mode == WrapMode.PingPong) && len > 0f;
            foreach (AnimationClip.Event e in s.clip._events)
            {
                if (!loop)
                {
                    if (e.time >= from && (e.time < s.time || (s.time >= len && from < len))) Send(e);
                    continue;
                }
                for (float t = e.time + len * Mathf.Floor(from / len); t < s.time; t += len) if (t >= from) Send(e);
            }
        }

        private void Send(AnimationClip.Event e) => Engine.Deliver(gameObject, e.function, e.parameter, e.parameter != null);

        internal static void AdvanceAll(float dt)
        {
            foreach (GameObject g in Engine.LiveObjects())
            {
                if (!g.activeInHierarchy) continue;
                foreach (Component c in g._components.ToArray()) if (c is Animation a && !a._destroyed) a.Advance(dt);
            }
        }

        internal override void OnCloned()
        {
            AnimationState[] states = _states.ToArray();
            _states.Clear();
            _queue.Clear();
            foreach (AnimationState s in states)
                _states.Add(new AnimationState { name = s.name, clip = s.clip, wrapMode = s.wrapMode, speed = s.speed, layer = s.layer });
        }

        public IEnumerator GetEnumerator() => _states.ToArray().GetEnumerator();
    }
}
