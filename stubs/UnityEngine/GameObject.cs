// Stand-in for the Unity engine: UnityEngine.GameObject, an object of the scene holding components,
// with its parent and children through its Transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GameObject : Object
    {
        /// <summary>Its components in the order added; the Transform is always the first.</summary>
        internal readonly List<Component> components = new List<Component>();

        /// <summary>Made inside EngineHost.Assets(): a prefab, never sent messages.</summary>
        internal readonly bool isAsset;

        internal bool isActive = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, typeof(Transform))
        {
        }

        /// <summary>With the components of the list added; a RectTransform in it takes the Transform's place.</summary>
        public GameObject(string name, params Type[] components)
            : this(name, Array.Find(components, typeof(Transform).IsAssignableFrom) ?? typeof(Transform))
        {
            foreach (Type type in components)
            {
                if (!typeof(Transform).IsAssignableFrom(type))
                {
                    AddComponent(type, false);
                }
            }
        }

        internal GameObject(string name, Type transformType)
        {
            this.name = name;
            isAsset = Engine.assetsDepth > 0;
            Engine.objects.Add(this);
            AddComponent(transformType, false);
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Unity accepts only layers 0 to 31 and reports an error for any other value; this stub
        /// stores any int unchecked.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf
        {
            get { return isActive; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; !ReferenceEquals(t, null); t = t.parentTransform)
                {
                    if (!t.owner.isActive)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>Sends OnEnable/OnDisable (and Awake the first time) down the hierarchy.</summary>
        public void SetActive(bool value)
        {
            if (isActive == value)
            {
                return;
            }
            isActive = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T), false);
        }

        /// <summary>hold: the component gets no messages until the caller lets it go (copies).</summary>
        internal Component AddComponent(Type type, bool hold)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.owner = this;
            component.held = hold || Engine.loadingDepth > 0;
            if (Engine.loadingDepth > 0)
            {
                Engine.heldForLoad.Add(component);
            }
            components.Add(component);
            Engine.components.Add(component);
            Engine.RefreshComponent(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T)
                {
                    return (T)(object)component;
                }
            }
            return default(T);
        }

        internal Component GetComponent(Type type)
        {
            return components.Find(type.IsInstanceOfType);
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            AddMatching(this, found);
            return found.ToArray();
        }

        /// <summary>The first T on this object or below, depth first; only on active objects unless includeInactive.</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                CollectInChildren(this, includeInactive, found);
            }
            return found.ToArray();
        }

        /// <summary>The first T on this object or its parents, on active objects.</summary>
        public T GetComponentInParent<T>()
        {
            if (!activeInHierarchy)
            {
                return default(T);
            }
            for (Transform t = transform; !ReferenceEquals(t, null); t = t.parentTransform)
            {
                T component = t.owner.GetComponent<T>();
                if (component != null)
                {
                    return component;
                }
            }
            return default(T);
        }

        static void CollectInChildren<T>(GameObject gameObject, bool includeInactive, List<T> found)
        {
            AddMatching(gameObject, found);
            foreach (Transform child in gameObject.transform.children)
            {
                if (includeInactive || child.owner.isActive)
                {
                    CollectInChildren(child.owner, includeInactive, found);
                }
            }
        }

        static void AddMatching<T>(GameObject gameObject, List<T> found)
        {
            foreach (Component component in gameObject.components)
            {
                if (component is T)
                {
                    found.Add((T)(object)component);
                }
            }
        }
    }
}
