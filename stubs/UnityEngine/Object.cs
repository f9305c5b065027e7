// Stand-in for the Unity engine: UnityEngine.Object, the base of everything the engine holds.
// A destroyed Object compares equal to null and converts to false, as in the engine.
namespace UnityEngine
{
    public class Object
    {
        string objectName = "";

        /// <summary>Set once the object is destroyed: from then on it equals null.</summary>
        internal bool destroyed;

        /// <summary>Set while OnDisable/OnDestroy run for it, so it is destroyed once.</summary>
        internal bool dying;

        /// <summary>A component shares the name of its GameObject.</summary>
        public string name
        {
            get
            {
                Component component = this as Component;
                if (component != null && !ReferenceEquals(component.owner, null))
                {
                    return component.owner.name;
                }
                return objectName;
            }
            set
            {
                Component component = this as Component;
                if (component != null && !ReferenceEquals(component.owner, null))
                {
                    component.owner.name = value;
                    return;
                }
                objectName = value;
            }
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null, false);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Instantiate(original, parent, false);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, worldPositionStays);
        }

        /// <summary>Destroys obj at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj) || Engine.pendingDestroy.Contains(obj))
            {
                return;
            }
            Engine.pendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
            {
                Engine.DestroyNow(obj);
            }
        }

        internal Object ShallowCopy()
        {
            return (Object)MemberwiseClone();
        }

        static bool IsNull(Object obj)
        {
            return ReferenceEquals(obj, null) || obj.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object obj)
        {
            return !IsNull(obj);
        }

        public override bool Equals(object other)
        {
            if (other == null)
            {
                return destroyed;
            }
            Object obj = other as Object;
            return !ReferenceEquals(obj, null) && this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }
    }
}
