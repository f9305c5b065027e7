using System;
using System.Collections.Generic;
using UnityEngine;

//--------------------------------------------------------------------
// The player of a round: its character and vehicle, power-ups, hits,
// pickups and batarangs
//--------------------------------------------------------------------

/// <summary>
/// On the root of the player prefab, beside PlayerMovement, PlayerInput and the PowerUp components.
/// </summary>
public class Player : MonoBehaviour
{
    public enum DeathType
    {
        Obstacle,
        Bomb,
    }

    // The batarang: a prefab with a Projectile component.
    public GameObject projectilePrefab;
    public float projectileLaunchHeight = 1.5f;
    // Time between a death and the start of the continue screens.
    public float deathSequenceDuration = 1.5f;

    public GameEndlessRunner endlessRunner { get; private set; }
    public PlayerMovement movement { get; private set; }
    public Character character { get; private set; }
    public Vehicle vehicle { get; private set; }

    // Where the player is on the track; written by PlayerMovement.
    [HideInInspector]
    public TrackKit currentKit;
    [HideInInspector]
    public float kitDistance;
    [HideInInspector]
    public TrackLane lane = TrackLane.Middle;
    [HideInInspector]
    public float speed;
    [HideInInspector]
    public Vector3 forward = Vector3.forward;

    [HideInInspector]
    public bool alive;
    [HideInInspector]
    public bool isPaused;

    // This round
    [HideInInspector]
    public float distance;
    [HideInInspector]
    public int studs;
    // Batarangs in hand: each thrown one comes back once it has hit or lost its target.
    [HideInInspector]
    public int projectileCount;
    [HideInInspector]
    public int projectilesRemaining;
    [HideInInspector]
    public int deathsInArea;
    [HideInInspector]
    public bool vehicleActivationEnabled;

    private PlayerInput input;
    private List<PowerUp> powerUps;

    private int[] pickupTotals;
    private int distanceReported;
    private int vehicleHits;
    private bool isPlayingDeathSequence;
    private float deathSequenceRemaining;

    //--------------------------------------------------------------------

    /// <summary>
    /// Called once by the runner after it has made the player.
    /// </summary>
    public void OnCreation(GameEndlessRunner endlessRunner)
    {
        this.endlessRunner = endlessRunner;
        movement = GetComponent<PlayerMovement>();
        input = GetComponent<PlayerInput>();
        powerUps = new List<PowerUp>(GetComponents<PowerUp>());

        movement.followCameraController = endlessRunner.GetComponentInChildren<FollowCameraController>();
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// Readies a new round: the chosen character and the equipped vehicle (hidden) are made, and
    /// the round's counts are cleared. The tutorial run starts the tutorial.
    /// </summary>
    public void Initialise(bool isTutorial)
    {
        // Before the models go: power-ups may have parented things to the character.
        StopAllPowerUps();

        if (character != null)
        {
            Destroy(character.gameObject);
        }
        GameObject characterInstance = CharacterDatabase.GetCharacterData(PlayerSaveData.CurrentCharacter()).Create();
        characterInstance.transform.SetParent(transform, false);
        character = characterInstance.GetComponent<Character>();

        if (vehicle != null)
        {
            Destroy(vehicle.chassisInstance);
        }
        vehicle = Vehicle.Create(PlayerSaveData.GetEquippedVehiclePart(VehiclePart.Type.Chassis),
                                 PlayerSaveData.GetEquippedVehiclePart(VehiclePart.Type.Hood),
                                 PlayerSaveData.GetEquippedVehiclePart(VehiclePart.Type.Weapon),
                                 PlayerSaveData.GetEquippedVehiclePart(VehiclePart.Type.Wheel));
        vehicle.chassisInstance.transform.SetParent(transform, false);
        vehicle.chassisInstance.SetActive(false);

        alive = true;
        isPaused = false;
        isPlayingDeathSequence = false;
        distance = 0.0f;
        distanceReported = 0;
        studs = 0;
        projectileCount = GameData.CalculatePlayerProjectileCount();
        projectilesRemaining = projectileCount;
        pickupTotals = new int[Enum.GetNames(typeof(OnTrackPickup.PickupType)).Length];
        deathsInArea = 0;
        vehicleHits = 0;
        vehicleActivationEnabled = true;
        input.CancelTouch();

        if (isTutorial)
        {
            StartPowerUp(PowerUpType.Tutorial);
        }
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// Back to life after a continue, flashing invincible for a moment.
    /// </summary>
    public void Revive()
    {
        alive = true;
        isPaused = false;
        isPlayingDeathSequence = false;
        input.CancelTouch();

        movement.OnRevive();
        character.animator.Play("Run", 0, 0.0f);

        StartPowerUp(PowerUpType.Invincibility);
    }

    //--------------------------------------------------------------------

    public void OnPause(bool pause)
    {
        isPaused = pause;

        float animationSpeed = pause ? 0.0f : 1.0f;
        character.animator.speed = animationSpeed;
        vehicle.chassisAnimator.speed = animationSpeed;
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// The track rebased itself. The player's place is kept as kit and distance, and the track puts
    /// itself back under the player in the same frame, so nothing of the player moves.
    /// </summary>
    public void OnWorldShift(Vector3 offset)
    {
    }

    //--------------------------------------------------------------------

    void Update()
    {
        if (isPlayingDeathSequence)
        {
            deathSequenceRemaining -= Track.deltaTime;
            if (deathSequenceRemaining <= 0.0f)
            {
                isPlayingDeathSequence = false;
                endlessRunner.EndPlayerDeathSequence();
            }
        }
    }

    //--------------------------------------------------------------------
    // Power-ups
    //--------------------------------------------------------------------

    public PowerUp GetPowerUp(PowerUpType type)
    {
        foreach (PowerUp powerUp in powerUps)
        {
            if (powerUp.type == type)
            {
                return powerUp;
            }
        }

        return null;
    }

    //--------------------------------------------------------------------

    public bool IsUsingPowerUp(PowerUpType type)
    {
        PowerUp powerUp = GetPowerUp(type);
        return powerUp != null && powerUp.isActive;
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// Starts a power-up when it and every running power-up allow each other. The vehicle also
    /// needs vehicle activation to be enabled.
    /// </summary>
    public void StartPowerUp(PowerUpType type)
    {
        PowerUp powerUp = GetPowerUp(type);

        if (type == PowerUpType.Vehicle && !vehicleActivationEnabled)
        {
            return;
        }

        foreach (PowerUp activePowerUp in powerUps)
        {
            if (activePowerUp.isActive && (!activePowerUp.CanActivate(type) || !powerUp.CanActivate(activePowerUp.type)))
            {
                return;
            }
        }

        if (type == PowerUpType.Vehicle)
        {
            vehicleHits = 0;
        }

        powerUp.Begin();
    }

    //--------------------------------------------------------------------

    public void StopPowerUp(PowerUpType type)
    {
        PowerUp powerUp = GetPowerUp(type);
        if (powerUp.isActive)
        {
            powerUp.End();
        }
    }

    //--------------------------------------------------------------------

    public void StopAllPowerUps()
    {
        foreach (PowerUp powerUp in powerUps)
        {
            if (powerUp.isActive)
            {
                powerUp.End();
            }
        }
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// The speed of the track is multiplied by this: the product of the running power-ups'
    /// multipliers.
    /// </summary>
    public float SpeedMultiplier()
    {
        float multiplier = 1.0f;
        foreach (PowerUp powerUp in powerUps)
        {
            if (powerUp.isActive)
            {
                multiplier *= powerUp.speedMultiplier;
            }
        }

        return multiplier;
    }

    //--------------------------------------------------------------------

    public void OnTriggerVolumeEnter(TriggerVolume volume)
    {
        foreach (PowerUp powerUp in powerUps)
        {
            if (powerUp.isActive)
            {
                powerUp.OnTriggerVolumeEnter(volume);
            }
        }
    }

    //--------------------------------------------------------------------

    public void OnChangeLanes(bool moveLeft)
    {
        foreach (PowerUp powerUp in powerUps)
        {
            if (powerUp.isActive)
            {
                powerUp.OnChangeLanes(moveLeft);
            }
        }
    }

    //--------------------------------------------------------------------

    public void DisableVehicleActivation()
    {
        vehicleActivationEnabled = false;
    }

    //--------------------------------------------------------------------

    public void EnableVehicleActivation()
    {
        vehicleActivationEnabled = true;
    }

    //--------------------------------------------------------------------

    public void SwitchToVehicle()
    {
        character.gameObject.SetActive(false);
        vehicle.chassisInstance.SetActive(true);
    }

    //--------------------------------------------------------------------

    public void SwitchToCharacter()
    {
        vehicle.chassisInstance.SetActive(false);
        character.gameObject.SetActive(true);
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// Starts the grapple swing from a grapple point, unless one is already under way.
    /// </summary>
    public void BeginGrapple(TrackObjectGrappleBeamPoint point)
    {
        if (!alive || IsUsingPowerUp(PowerUpType.GrappleBeam))
        {
            return;
        }

        GetComponent<PowerUpGrappleBeam>().SetTarget(point);
        movement.CancelJump();
        StartPowerUp(PowerUpType.GrappleBeam);
    }

    //--------------------------------------------------------------------
    // Hits
    //--------------------------------------------------------------------

    public bool IsInvincible()
    {
        return IsUsingPowerUp(PowerUpType.Invincibility) || IsUsingPowerUp(PowerUpType.Shield);
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// A hit. The shield and the invincibility flash take it unless told to be ignored, and during
    /// the area transition nothing can hit. In the vehicle, the vehicle takes it. Otherwise the
    /// player dies and the runner's death sequence starts.
    /// </summary>
    public void Kill(DeathType deathType, bool ignoreShield, bool ignoreInvincibility)
    {
        if (!alive || IsUsingPowerUp(PowerUpType.AreaTransition))
        {
            return;
        }

        if (!ignoreShield && IsUsingPowerUp(PowerUpType.Shield))
        {
            return;
        }

        if (!ignoreInvincibility && IsUsingPowerUp(PowerUpType.Invincibility))
        {
            return;
        }

        if (IsUsingPowerUp(PowerUpType.Vehicle))
        {
            OnVehicleHit();
            return;
        }

        alive = false;
        ++deathsInArea;
        input.CancelTouch();

        // The tutorial carries on after a continue.
        foreach (PowerUp powerUp in powerUps)
        {
            if (powerUp.isActive && powerUp.type != PowerUpType.Tutorial)
            {
                powerUp.End();
            }
        }

        character.animator.SetTrigger("Death_" + deathType);
        AudioController.Play("Player_Death");

        isPlayingDeathSequence = true;
        deathSequenceRemaining = deathSequenceDuration;
        endlessRunner.BeginPlayerDeathSequence();
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// The vehicle survives as many hits as its health stat, with a moment of invincibility after
    /// each; the last one ends the ride.
    /// </summary>
    private void OnVehicleHit()
    {
        ++vehicleHits;

        if (vehicleHits >= vehicle.health)
        {
            StopPowerUp(PowerUpType.Vehicle);
        }

        StartPowerUp(PowerUpType.Invincibility);
    }

    //--------------------------------------------------------------------

    public void OnCollisionWithBomb()
    {
        Kill(DeathType.Bomb, false, false);
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// The player met an obstacle: an avoided one (jumped or slid past) counts for the goals, and
    /// one that hit may be smashed by the vehicle; otherwise it is a hit.
    /// </summary>
    public void OnCollisionWithOnTrackObject(OnTrackPlatform platform, bool wasAvoided)
    {
        if (!alive)
        {
            return;
        }

        if (wasAvoided)
        {
            GoalDatabase.AvoidObstacle(movement.isJumping ? OnTrackPlatform.InteractionTypes.CanJump : OnTrackPlatform.InteractionTypes.CanSlide);
            return;
        }

        if (IsUsingPowerUp(PowerUpType.Vehicle) && platform.health > 0 && vehicle.damage > 0)
        {
            if (platform.OnHitByProjectile(vehicle.damage))
            {
                GoalDatabase.DestroyObstacle();
                return;
            }
        }

        Kill(DeathType.Obstacle, false, false);
    }

    //--------------------------------------------------------------------
    // Pickups and distance
    //--------------------------------------------------------------------

    /// <summary>
    /// Studs add to the run's count and to the coins; power-up pickups start their power-up.
    /// </summary>
    public void CollectPickup(OnTrackPickup pickup)
    {
        pickup.Collect();
        pickupTotals[(int)pickup.pickupType] += pickup.amount;

        switch (pickup.pickupType)
        {
            case OnTrackPickup.PickupType.Stud:
            {
                studs += pickup.amount;
                PlayerSaveData.AddCurrency(PlayerSaveData.CurrencyType.Coins, pickup.amount);
                AudioController.Play("Pickup_Stud");
            }
            break;

            case OnTrackPickup.PickupType.Shield:
            {
                StartPowerUp(PowerUpType.Shield);
            }
            break;

            case OnTrackPickup.PickupType.Invincibility:
            {
                StartPowerUp(PowerUpType.Invincibility);
            }
            break;
        }

        GoalDatabase.PickupCollected(pickup.pickupType, pickup.amount, pickupTotals);
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// Adds to the run's distance; the distance goals hear of each whole unit reached.
    /// </summary>
    public void AddDistance(float travelled)
    {
        distance += travelled;

        if ((int)distance > distanceReported)
        {
            distanceReported = (int)distance;
            GoalDatabase.DistanceReached(distance);
        }
    }

    //--------------------------------------------------------------------
    // Batarangs
    //--------------------------------------------------------------------

    /// <summary>
    /// Throws a batarang when one is in hand: at the boss when it can be attacked from this lane,
    /// else at the nearest destructible object ahead in this lane. Without a target nothing is
    /// thrown.
    /// </summary>
    public void AttemptThrowProjectile()
    {
        if (!alive || projectilesRemaining <= 0)
        {
            return;
        }

        BossInterface boss = null;
        OnTrackPlatform platform = null;
        Transform target = null;

        if (endlessRunner.currentBoss != null)
        {
            BossInterface currentBoss = endlessRunner.currentBoss.GetComponent<BossInterface>();
            if (currentBoss != null && currentBoss.CanBeAttacked((int)lane))
            {
                boss = currentBoss;
                target = boss.GetProjectileTargetTransform();
            }
        }

        if (boss == null)
        {
            platform = FindProjectileTarget();
            if (platform != null)
            {
                target = platform.transform;
            }
        }

        if (target == null)
        {
            return;
        }

        if (boss != null)
        {
            boss.OnBecomeProjectileTarget();
        }

        --projectilesRemaining;
        character.animator.SetTrigger("Throw");
        AudioController.Play("Batarang_Throw");

        GameObject projectileInstance = Instantiate(projectilePrefab, transform.parent);
        projectileInstance.transform.position = transform.position + Vector3.up * projectileLaunchHeight;
        projectileInstance.GetComponent<Projectile>().Launch(this, target, boss, platform);
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// A thrown batarang is back in hand; ones still flying from an earlier round are not counted
    /// past the round's number.
    /// </summary>
    public void OnProjectileReturned()
    {
        projectilesRemaining = Mathf.Min(projectilesRemaining + 1, projectileCount);
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// The nearest object ahead in the player's lane, on this kit or the next, that batarangs can
    /// destroy.
    /// </summary>
    private OnTrackPlatform FindProjectileTarget()
    {
        int laneIndex = (int)lane;
        OnTrackPlatform nearest = null;
        float nearestAhead = Mathf.Infinity;

        TrackKit kit = currentKit;
        float kitStart = 0.0f;

        for (int i = 0; i < 2 && kit != null; ++i)
        {
            if (kit.chunk != null && kit.chunk.trackObjects != null)
            {
                foreach (TrackObject trackObject in kit.chunk.trackObjects)
                {
                    OnTrackPlatform platform = trackObject as OnTrackPlatform;
                    if (platform == null || platform.health <= 0 || !platform.gameObject.activeSelf || !platform.presentInLane[laneIndex])
                    {
                        continue;
                    }

                    // Its art hidden, the object is gone (a beaten boss minion stays on its chunk).
                    if (platform.artContainer != null && !platform.artContainer.activeSelf)
                    {
                        continue;
                    }

                    float ahead = kitStart + platform.distanceInLane[laneIndex] - kitDistance;
                    if (ahead > 0.0f && ahead < nearestAhead)
                    {
                        nearest = platform;
                        nearestAhead = ahead;
                    }
                }
            }

            kitStart += kit.GetLength(lane);
            kit = kit.nextKit;
        }

        return nearest;
    }

    //--------------------------------------------------------------------
}
