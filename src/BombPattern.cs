using System.Collections.Generic;
using System;

/// <summary>
/// One volley of bombs. GenerateAttackTargets picks a pattern at random from the boss's list.
/// </summary>
[Serializable]
public class BombPattern
{
    [Serializable]
    public class Location
    {
        // The lane to place the bomb, where: 0 = right, 1 = middle, 2 = left.
        public int laneIndex;

        // The distance from the boss to place the bombs, along the Z-axis.
        public float distance;
    }

    public List<Location> locations;
}
