// Stand-in for the Unity engine: UnityEngine.SerializeField.
using System;

namespace UnityEngine
{
    /// <summary>Marks a private field as saved with the object and copied by Instantiate.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }
}
