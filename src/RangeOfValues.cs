/*
 * Ranges editable in the inspector, each with a helper that draws a random value with both bounds
 * included.
 */
using UnityEngine;

[System.Serializable]
public struct RangeOfIntegers
{
    [Tooltip("Minimum value (inclusive)")]
    public int Min;

    [Tooltip("Maximum value (inclusive)")]
    public int Max;

    public int Rand()
    {
        // The integer Random.Range excludes its upper bound, hence the +1: Min 1 and Max 3 call
        // Range(1, 4) and yield 1, 2 or 3.
        return Random.Range(Min, Max+1);
    }
}

[System.Serializable]
public struct RangeOfFloats
{
    [Tooltip("Minimum value (inclusive)")]
    public float Min;

    [Tooltip("Maximum value (inclusive)")]
    public float Max;

    public float Rand()
    {
        // The float overload of Random.Range already includes both ends, so no adjustment is
        // needed.
        return Random.Range(Min, Max);
    }
}
