// Stand-in for the Unity engine: UnityEngine.TooltipAttribute.
using System;

namespace UnityEngine
{
    /// <summary>A tooltip for a field in the inspector.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : PropertyAttribute
    {
        public readonly string tooltip;

        public TooltipAttribute(string tooltip)
        {
            this.tooltip = tooltip;
        }
    }
}
