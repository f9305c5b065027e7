using UnityEngine;

public static class Permutations
{
    /// <summary>
    /// The numbers 0 to n - 1 in a random order (Fisher-Yates shuffle on UnityEngine.Random).
    /// </summary>
    public static int[] GenerateRandom(int n)
    {
        int[] result = new int[n];
        for (int i = 0; i < n; i++)
        {
            result[i] = i;
        }

        for (int i = n - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            int swap = result[i];
            result[i] = result[j];
            result[j] = swap;
        }

        return result;
    }
}
