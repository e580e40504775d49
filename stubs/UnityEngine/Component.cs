// Stand-in for the engine's Component, Behaviour and MonoBehaviour: parts attached to a GameObject, with the life cycle, coroutines and Invoke.
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject => _gameObject;
        public Transform transform => (object)_gameObject != null ? _gameObject.transform : null;

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => _gameObject.GetComponentsInChildren<T>(includeInactive);

        // legacy shortcuts: the component of that type on the same object
        public Renderer renderer => _gameObject.GetComponent<Renderer>();
        public Animation animation => _gameObject.GetComponent<Animation>();
        public Camera camera => _gameObject.GetComponent<Camera>();
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if ((object)mb != null && !mb._destroyed && (object)_gameObject != null && !_gameObject._isAsset && _gameObject.activeInHierarchy)
                {
                    if (value) Engine.Activate(mb); else Engine.Deactivate(mb);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _started;
        internal bool _onEnableCalled;

        public bool useGUILayout { get; set; } = true;

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine) => Scheduler.Start(this, routine);
        public void StopCoroutine(Coroutine routine) => Scheduler.Stop(this, c => c == routine);

        // ---- invoke ----
        /// <summary>Calls the named method of this script after the given game time, on a later frame.</summary>
        public void Invoke(string methodName, float time) => Scheduler.Start(this, Invoked(methodName, time));

        private IEnumerator Invoked(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Engine.CallMessage(this, methodName);
        }
    }
}
