// Stand-in for the Unity engine: UnityEngine.RangeAttribute.
using System;

namespace UnityEngine
{
    /// <summary>Limits a number field to min..max in the inspector.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : PropertyAttribute
    {
        public readonly float min;
        public readonly float max;

        public RangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }
}
