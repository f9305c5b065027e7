using UnityEngine;

/// <summary>
/// Runtime state of one object a boss throws along a parabola (see BossHelpers).
/// </summary>
public class BossThrowHelper
{
    public GameObject gameObject;
    public Transform transform;
    public TrackObject trackObject;
    public BossPenguinMinion minionInstance;
    public Vector3 launchPosition;
    public Vector3 launchDirectionXZ;
    public float launchSpeed;
    public float elapsedTime;
}
