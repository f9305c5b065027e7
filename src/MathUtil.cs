using UnityEngine;

public static class MathUtil
{
    /// <summary>
    /// A random index in [0, count) other than last; last -1 means none to avoid. With a count of
    /// one the only index is returned even if it repeats.
    /// </summary>
    public static int RandomNoRepeat(int count, int last)
    {
        if (last < 0 || last >= count || count < 2)
        {
            return Random.Range(0, count);
        }

        // Picks among the count - 1 other indices and skips over last.
        int index = Random.Range(0, count - 1);
        if (index >= last)
        {
            index++;
        }
        return index;
    }
}
