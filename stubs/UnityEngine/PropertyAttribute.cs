// Stand-in for the Unity engine: UnityEngine.PropertyAttribute.
using System;

namespace UnityEngine
{
    /// <summary>Base of the inspector's field attributes.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public abstract class PropertyAttribute : Attribute
    {
    }
}
