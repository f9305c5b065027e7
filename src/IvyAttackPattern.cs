/*
 * Serialized seed attack: each location gives an obstacle prefab, a lane index and a distance from
 * the boss.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class IvyAttackPattern
{
    [System.Serializable]
    public class Location
    {
        public GameObject obstacle;
        public int laneIndex;
        public float distance;
    }

    public List<Location> locations;


}
