// Stand-in for the Unity engine: UnityEngine.HideInInspector.
using System;

namespace UnityEngine
{
    /// <summary>Hides a field in the inspector; it is still saved.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }
}
