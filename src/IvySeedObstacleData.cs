/*
 * Per-seed state for BossIvy: target marker, seed flight, obstacle prefab and thrown flag.
 */
using UnityEngine;

public class IvySeedObstacleData
{
    public BossThrowHelper throwHelper;
    public GameObject targetDisplay;

    public GameObject obstaclePrefab;

    public float lanePosition;
    public float offsetFromPlayer;

    public bool hasBeenThrown;
}
