// Stand-in for the Unity engine: UnityEngine.Component, a part attached to a GameObject.
namespace UnityEngine
{
    public class Component : Object
    {
        /// <summary>The GameObject it is attached to, set by AddComponent.</summary>
        internal GameObject owner;

        // Engine bookkeeping of the messages this component has had.
        internal bool awoken;
        internal bool enabledState;
        internal bool started;

        /// <summary>Created inside EngineHost.LoadScene() or being copied: no messages yet.</summary>
        internal bool held;

        public Transform transform
        {
            get { return ReferenceEquals(owner, null) ? null : owner.transform; }
        }

        public GameObject gameObject
        {
            get { return owner; }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return owner.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return owner.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return owner.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return owner.GetComponentInParent<T>();
        }
    }
}
