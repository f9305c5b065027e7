/*
 * Mutable state for one bomb, from marker placement through parabolic flight and ground impact to
 * despawn, stepped each frame by the boss.
 */
using UnityEngine;

public class BombData
{
    public GameObject bomb;
    public GameObject bombExplosion;
    public GameObject target;
    public bool hasHitGround;
    public bool hasHitPlayer;
    public Vector3 launchPosition;
    public Vector3 launchDirectionXZ;
    public float launchSpeed;
    public float elapsedTime;
    public float impactTime;
    public bool hasBeenLaunched;
    public float lanePosition;
}
