// Stand-in for the Unity engine: what Object.Instantiate does. A GameObject is copied with its whole
// hierarchy; each component is made anew and given the values of its saved fields (public or
// [SerializeField], as the engine saves them). References to objects inside the copied hierarchy
// point at the copies, references outside stay; lists, arrays and [Serializable] classes are copied.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            GameObject source = original as GameObject;
            if (ReferenceEquals(source, null) && original is Component)
            {
                source = ((Component)original).owner;
            }
            if (ReferenceEquals(source, null))
            {
                return CopyAsset(original);
            }

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = CopyHierarchy(source, null, map, pairs);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, map);
            }

            Transform from = source.transform;
            Transform to = copy.transform;
            if (parent == null || worldPositionStays)
            {
                to.localPosition = from.position;
                to.localRotation = from.rotation;
                to.localScale = from.WorldScale();
            }
            if (parent != null)
            {
                to.SetParent(parent, worldPositionStays);
            }

            // The copy is complete: it may now be woken (unless a scene load holds it).
            if (Engine.loadingDepth == 0)
            {
                foreach (KeyValuePair<Component, Component> pair in pairs)
                {
                    pair.Value.held = false;
                }
                Engine.Refresh(copy);
            }
            return (Object)map[original];
        }

        /// <summary>The GameObject copied with its components (made anew, held) and children; fields come later.</summary>
        static GameObject CopyHierarchy(GameObject source, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            Transform from = source.transform;
            GameObject copy = new GameObject(source.name, from.GetType());
            copy.isActive = source.isActive;
            copy.layer = source.layer;
            Transform to = copy.transform;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            RectTransform rectFrom = from as RectTransform;
            if (rectFrom != null)
            {
                ((RectTransform)to).screenRect = rectFrom.screenRect;
            }
            if (parent != null)
            {
                to.parentTransform = parent;
                parent.children.Add(to);
            }
            map[source] = copy;
            map[from] = to;

            for (int i = 1; i < source.components.Count; i++)
            {
                Component component = source.components[i];
                Component componentCopy = copy.AddComponent(component.GetType(), true);
                Behaviour behaviour = component as Behaviour;
                if (behaviour != null)
                {
                    ((Behaviour)componentCopy).isEnabled = behaviour.isEnabled;
                }
                map[component] = componentCopy;
                pairs.Add(new KeyValuePair<Component, Component>(component, componentCopy));
            }
            foreach (Transform child in from.children)
            {
                CopyHierarchy(child.owner, to, map, pairs);
            }
            return copy;
        }

        /// <summary>Copies the saved fields of source into target, from its type up to the engine's own classes.</summary>
        static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            for (Type type = source.GetType(); type != null && type != typeof(object) && !IsEngineCore(type); type = type.BaseType)
            {
                bool engineType = type.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo field in type.GetFields(InstanceFields))
                {
                    if (IsSaved(field, engineType))
                    {
                        field.SetValue(target, CopyValue(field.GetValue(source), map));
                    }
                }
            }
        }

        static bool IsEngineCore(Type type)
        {
            return type == typeof(Object) || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour) || typeof(Transform).IsAssignableFrom(type);
        }

        /// <summary>The engine saves public and [SerializeField] fields of the types it can save, not
        /// [NonSerialized] or readonly ones. Of its own component types it keeps every field.</summary>
        static bool IsSaved(FieldInfo field, bool engineType)
        {
            if (field.IsInitOnly || field.IsNotSerialized)
            {
                return false;
            }
            if (!engineType && !field.IsPublic && !field.IsDefined(typeof(SerializeField), true))
            {
                return false;
            }
            return IsSavedType(field.FieldType);
        }

        static bool IsSavedType(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsArray)
            {
                // Nested collections pass this check, so an int[][] or a List<List<int>> field is
                // copied here, unlike Unity, which does not save nested arrays or lists, so the
                // new component keeps that field's default value.
                return type.GetArrayRank() == 1 && IsSavedType(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSavedType(type.GetGenericArguments()[0]);
            }
            if (type.Assembly == typeof(Object).Assembly)
            {
                return true;
            }
            if (type.Assembly == typeof(object).Assembly || type.IsInterface || type.IsAbstract || typeof(Delegate).IsAssignableFrom(type))
            {
                return false;
            }
            return type.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>Objects map to their copies (or stay); lists, arrays and saved classes are copied.</summary>
        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
            {
                return value;
            }
            object copy;
            if (map.TryGetValue(value, out copy))
            {
                return copy;
            }
            if (value is Object)
            {
                return value;
            }
            Type type = value.GetType();
            Array array = value as Array;
            if (array != null)
            {
                Array arrayCopy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = arrayCopy;
                for (int i = 0; i < array.Length; i++)
                {
                    arrayCopy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return arrayCopy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList listCopy = (IList)Activator.CreateInstance(type);
                map[value] = listCopy;
                foreach (object item in (IList)value)
                {
                    listCopy.Add(CopyValue(item, map));
                }
                return listCopy;
            }
            if (type.IsValueType && type.Assembly == typeof(Object).Assembly)
            {
                return value;
            }
            copy = type.IsValueType || type.GetConstructor(InstanceFields & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) == null
                ? RuntimeHelpers.GetUninitializedObject(type)
                : Activator.CreateInstance(type, true);
            if (!type.IsValueType)
            {
                // Because the copy is registered here, two fields that point at one [Serializable]
                // object end up pointing at one shared copy, unlike Unity, which saves such
                // objects inline and gives each field a separate copy.
                map[value] = copy;
            }
            CopyFields(value, copy, map);
            return copy;
        }

        /// <summary>Any other asset (a Material, a Texture): a copy of its fields, with its own collections.</summary>
        static Object CopyAsset(Object original)
        {
            Object copy = original.ShallowCopy();
            for (Type type = original.GetType(); type != typeof(Object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(InstanceFields))
                {
                    object value = field.GetValue(original);
                    if (value is Array)
                    {
                        field.SetValue(copy, ((Array)value).Clone());
                    }
                    else if (value is ICollection && value.GetType().IsGenericType)
                    {
                        field.SetValue(copy, Activator.CreateInstance(value.GetType(), value));
                    }
                }
            }
            copy.name = original.name + "(Clone)";
            return copy;
        }
    }
}
