/*
 * Attributes that carry a tooltip, and in the clamp variant a minimum and maximum, for an editor
 * property drawer to read when it draws the marked field.
 */
using UnityEngine;

public class SingleLineAttribute : PropertyAttribute
{
    public string Tooltip { get; private set; }


    public SingleLineAttribute(string tooltip)
    {
        Tooltip = tooltip;
    }
}

public class SingleLineClampAttribute : SingleLineAttribute
{
    /// <summary>
    /// The bounds are stored as doubles whatever the type of the marked field.
    /// </summary>
    public double MinValue { get; private set; }
    public double MaxValue { get; private set; }

    public SingleLineClampAttribute(string tooltip, double minValue, double maxValue) : base(tooltip)
    {
        MinValue = minValue;
        MaxValue = maxValue;
    }
}
