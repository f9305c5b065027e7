/*
 * Flies one boss shot in a straight line from the launch locator toward a lane and height at the
 * player's depth. If the shot reaches the player at a height they are not dodging, it kills them.
 * Initialise must run before the first Update: it caches the boss and fixes the direction. Update
 * then moves the shot, tests for a hit and removes the shot once it is past the player.
 */
using UnityEngine;

public class BossHarleyProjectile : MonoBehaviour
{
    private BossHarley harley;

    public GameObject meshNode;

    public GameObject pfxPrefab;
    private GameObject pfxInstance;

    private Vector3 launchPosition;
    private Vector3 movementDirection;
    private float movementSpeed;
    private float timeElapsed;
    private int heightIndex;

    public float heightOffsetLow = 1f;
    public float heightOffsetMid = 2f;
    public float heightOffsetHigh = 3f;
    public float hitRadius = 2f;

    public void Initialise(BossHarley boss, int destinationLane, int destinationHeight, float speed) {
        harley = boss;

        // Stored in track space: the player's x is added back here and subtracted again each frame
        // in Update.
        launchPosition = boss.projectileLaunchLocator.transform.position;
        launchPosition.x += boss.player.movement.position.x;

        Vector3 target = new Vector3();
        // Lane 0 is -laneWidth and lane 2 is +laneWidth; any other value aims at the centre.
        target.x = (destinationLane == 0 ? -boss.track.laneWidth : (destinationLane == 2 ? boss.track.laneWidth : 0f));
        target.y = (destinationHeight == 0 ? heightOffsetLow : (destinationHeight == 1 ? heightOffsetMid : heightOffsetHigh));
        target.z = 0f;

        // The target's z is 0, the player's depth, so the shot travels toward the player.
        movementDirection = Vector3.Normalize(target - launchPosition);
        movementSpeed = speed;

        transform.position = boss.projectileLaunchLocator.transform.position;
        transform.rotation = Quaternion.LookRotation(movementDirection);

        heightIndex = destinationHeight;
        timeElapsed = 0f;

        pfxInstance = Instantiate(pfxPrefab);
        pfxInstance.transform.SetParent(transform, false);
        pfxInstance.SetActive(false);
    }

    private void Update() {
        timeElapsed += Track.deltaTime;

        Vector3 trajectory = launchPosition + movementDirection * timeElapsed * movementSpeed;

        // counter movement
        trajectory.x -= harley.player.movement.position.x;

        // The shot is dropped 5 units past the player's depth, and it tells the boss first so the
        // boss's list stays current.
        if(trajectory.z > 5f) { // Distance past where the projectile will despawn
            harley.OnProjectileDestroyed(this);
            Destroy(gameObject);
        }
        else {
            transform.position = trajectory;

            // The mesh is hidden once the shot has exploded, so it hits only once.
            if(meshNode.activeSelf && Vector3.Magnitude(transform.position - harley.player.transform.position) < hitRadius) {
                // Low shots are dodged by jumping, high ones by sliding and mid ones by either.
                switch(heightIndex) {
                    case 0:
                        if(!harley.player.movement.isJumping) {
                            HitPlayer();
                        }
                        break;
                    case 1:
                        if(!harley.player.movement.isSliding && !harley.player.movement.isJumping) {
                            HitPlayer();
                        }
                        break;
                    case 2:
                        if(!harley.player.movement.isSliding) {
                            HitPlayer();
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Explodes the shot: it runs on the first frame the player is within hitRadius undodged.
    /// </summary>
    private void HitPlayer() {
        meshNode.SetActive(false);
        pfxInstance.SetActive(true);

        AudioController.Play("Harley_Explo");
        AudioController.Stop("Harley_Rocket");

        // An invincible player still sees the explosion but is not killed.
        if(!harley.player.IsInvincible()) {
            harley.player.Kill(Player.DeathType.Obstacle, false, false);
        }
    }

    private void OnDrawGizmos() {
        Gizmos.color = Color.magenta;
        Gizmos.DrawWireSphere(transform.position, hitRadius);
    }
}
