/*
 * Drives a flying boss that alternates bomb volleys with vulnerable taunting spells, cycling
 * MoveToAttack, Attacking, MoveToTaunt and Taunting until projectile hits pop its balloons. Update
 * advances its timers on Track.deltaTime, runs the state machine, moves the boss between three
 * lane offsets at a bobbing height, and then steps the bombs. Each volley first places markers
 * from a random BombPattern; animation events relayed by BossJokerAnimationResponder then launch
 * bombs on parabolas toward them, and landed bombs ride the track toward the player. Lateral
 * positions are kept as lane offsets and re-expressed relative to the player's x every frame. Each
 * hit pops up to two balloons and leads to Hit or Dead, with the death fall and despawn paced by
 * an animation event and despawnTimer.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossJoker : MonoBehaviour, BossInterface
{
    /// <summary>
    /// Phases of the boss; Update acts on MoveToAttack, MoveToTaunt, Attacking and Taunting, while
    /// Hit, WaitForHit and Dead are left through external calls or animation events.
    /// </summary>
    enum State
    {
        Intro,
        MoveToAttack,
        MoveToTaunt,
        Attacking,
        Taunting,
        WaitForHit,
        Hit,
        Dead
    }

    // Behaviour.
    [Header("Behaviour")] public int consecutiveAttacksEasy = 2;
    /// <summary>
    /// Volleys per attack phase; SetBossDifficulty copies the easy, medium or hard value into
    /// consecutiveAttacks.
    /// </summary>
    public int consecutiveAttacksMedium = 4;
    public int consecutiveAttacksHard = 7;
    /// <summary>
    /// Seconds between volleys, also used as the wait before the first volley after the difficulty
    /// is set.
    /// </summary>
    public float timeBetweenAttacksEasy = 2.0f;
    public float timeBetweenAttacksMedium = 1.5f;
    public float timeBetweenAttacksHard = 1.0f;
    /// <summary>
    /// Seconds spent in Taunting, the only state in which CanBeAttacked can return true, before
    /// returning to MoveToAttack.
    /// </summary>
    public float tauntDuration = 3.0f;
    /// <summary>
    /// Seconds taken to slide between the attack and taunt distances in MoveToAttack and
    /// MoveToTaunt.
    /// </summary>
    public float modeChangeTime = 1.0f;
    /// <summary>
    /// Random wait range before the next lane change starts, redrawn after each completed change.
    /// </summary>
    public float minTimeBetweenLaneChange = 2.0f;
    public float maxTimeBetweenLaneChange = 4.0f;
    /// <summary>
    /// Seconds to lerp from one lane offset to the next.
    /// </summary>
    public float laneChangeTime = 1.0f;
    public float hitInvincibilityDuration = 2.0f;

    // Position.
    [Header("Positioning")] public float distanceFromPlayerAttack = -20.0f;
    /// <summary>
    /// Used directly as the boss's world z; with the defaults the boss throws from z = -20 and
    /// taunts closer in, at z = -10.
    /// </summary>
    public float distanceFromPlayerTaunt = -10.0f;
    /// <summary>
    /// Vertical bobbing range; UpdatePositionAlive swings the height around their midpoint, so 4
    /// and 6 give 5 plus or minus 1.
    /// </summary>
    public float heightMin = 4.0f;
    public float heightMax = 6.0f;
    /// <summary>
    /// Rate in radians per second of time alive, so 0.2 gives a full bob about every 31 seconds.
    /// </summary>
    public float heightOscillationSpeed = 0.2f;
    /// <summary>
    /// Seconds after entering Dead before UpdatePositionDead reports the boss destroyed to the
    /// runner.
    /// </summary>
    public float despawnTimer;
    /// <summary>
    /// Downward acceleration of the death fall, in units per second squared.
    /// </summary>
    private float fallGravity = 9.8f;

    // Objects and components.
    private Player player;
    [Header("Animation")] public Animator animator;
    /// <summary>
    /// Serve as health: each projectile hit pops up to two in order, and popping the last one kills
    /// the boss.
    /// </summary>
    public List<BalloonData> balloons;
    /// <summary>
    /// Shown while moving and attacking, hidden while the boss can be hit or is down; SetState
    /// toggles it together with its looping sound.
    /// </summary>
    public GameObject shieldNode;

    // State.
    private State state;
    /// <summary>
    /// Seconds in the current state; only SetState resets it.
    /// </summary>
    private float stateTimer;
    private int consecutiveAttacks;
    /// <summary>
    /// Volleys thrown in the current attack phase; reset when Attacking hands over to MoveToTaunt.
    /// </summary>
    private int attackCounter;
    private float timeBetweenAttacks;
    /// <summary>
    /// Counts down to the next volley, and only runs while no throw animation is playing.
    /// </summary>
    private float attackCountdown;
    private float timeUntilNextLaneChange;
    private float readyAttackTimerRemaining;
    /// <summary>
    /// Drives the height sine wave; advanced only by UpdatePositionAlive.
    /// </summary>
    private float totalTimeAlive;
    /// <summary>
    /// Index of the next balloon to pop, so it also counts popped balloons for
    /// CurrentHealthPercentage.
    /// </summary>
    private int balloonIndex;
    /// <summary>
    /// Index into laneOffsets; the boss starts in the middle lane.
    /// </summary>
    private int currentLaneIndex = 1;
    private bool isChangingLanes;
    /// <summary>
    /// Set when a volley starts and cleared by the animation-complete event; it blocks both the
    /// next countdown and the switch to taunting mid-throw.
    /// </summary>
    private bool isPerformingAttackAnimation;
    private bool isPaused;
    private float distanceFromPlayer;
    /// <summary>
    /// Set by the death animation event; until then the dead boss keeps hovering as if alive.
    /// </summary>
    private bool hasReceivedDeathFallAnimationTrigger;
    /// <summary>
    /// Downward speed built up during the death fall.
    /// </summary>
    private float fallSpeed;

    // Lane travel.
    private Track track;
    /// <summary>
    /// Current lateral offset, lerped between lane offsets and converted to a player-relative x
    /// when positioning.
    /// </summary>
    private float lanePosition;
    private float laneChangeElapsed;
    private int targetLaneIndex;
    /// <summary>
    /// Offsets for lanes 0, 1 and 2, matching the lane indices used by BombPattern.
    /// </summary>
    private float[] laneOffsets;

    // Projectiles.
    [Header("Bombs")] public GameObject bombPrefab;
    public GameObject bombExplosionPrefab;
    /// <summary>
    /// One pattern is drawn at random for each volley, so the list needs at least one entry and its
    /// lane indices must lie between 0 and 2.
    /// </summary>
    public List<BombPattern> bombPatterns;
    /// <summary>
    /// Bomb indices 0 and 2 launch from the right point and index 1 from the left.
    /// </summary>
    public GameObject bombLaunchPositionLeft;
    public GameObject bombLaunchPositionRight;
    /// <summary>
    /// Passed with bombFallGravity to BossHelpers, which fills in each bomb's direction, speed and
    /// impact time for this angle.
    /// </summary>
    public float bombLaunchAngleDegrees = 45;
    /// <summary>
    /// Scales the flight clock, so 2 makes each bomb reach its marker in half the solved time.
    /// </summary>
    public float bombLaunchSpeedMultiplier = 2.0f;
    public float bombFallGravity = 9.8f;
    /// <summary>
    /// A landed bomb closer than this to the player hits them, once per bomb.
    /// </summary>
    public float bombRadius = 1.0f;
    /// <summary>
    /// Landed bombs are carried toward +z by the track and destroyed once their z passes this
    /// value.
    /// </summary>
    private float bombDespawnDistance = 3.0f;

    /// <summary>
    /// Position saved while DJ mode moves the boss out of view.
    /// </summary>
    private Vector3 cachedPosition;

    // Attack targets.
    [Header("Targets")] 
    public GameObject bombTargetPrefab;
    /// <summary>
    /// Marker height above the ground; a falling bomb counts as landed once it drops to this
    /// height.
    /// </summary>
    public float targetOffsetFromGround = 0.05f;
    /// <summary>
    /// Marker scale at launch and at impact.
    /// </summary>
    public float targetMinScale = 0.4f;
    public float targetMaxScale = 1.2f;
    /// <summary>
    /// Every bomb created since the last DestroyAttackTargets, including ones already destroyed,
    /// whose fields are then null.
    /// </summary>
    private List<BombData> allTargets = new List<BombData>();
    /// <summary>
    /// The latest volley indexed by lane, so throw events 0, 1 and 2 launch the bomb for that lane;
    /// lanes the pattern leaves out stay null.
    /// </summary>
    private BombData[] currentTargets = new BombData[3];

    // Damage and PFX.
    [Header("Damage PFX")] 
    public GameObject damagePFXPrefab;
    public GameObject damagePFXParentNode;
    /// <summary>
    /// Taken from PFXPool in OnCreation and returned in OnDestruction.
    /// </summary>
    private GameObject damagePFXInstance;

    // Utility.
    private int currentDifficulty;

    /// <summary>
    /// Update reads player and track, which are set here, so this has to run first; it spawns a
    /// hidden pop effect under each balloon, builds the lane offsets, applies the difficulty and
    /// starts sliding from the taunt distance to the attack distance.
    /// </summary>
    public void OnCreation(GameEndlessRunner runner, int difficulty)
    {
        foreach (BalloonData balloon in balloons)
        {
            balloon.pfxInstance = Instantiate(balloon.pfxPrefab);
            balloon.pfxInstance.transform.SetParent(balloon.pfxParentNode.transform, false);
            balloon.pfxInstance.SetActive(false);
        }

        player = runner.player;
        track = runner.track;

        AudioController.Stop("VO_RandomGameplay");
        AudioController.Play("VO_Joker_Enter");
        
        // Lane 0 is +laneWidth, so a width of 2 puts the lanes at x = 2, 0 and -2.
        laneOffsets = new float[3] {track.laneWidth, 0, -track.laneWidth};
        
        timeUntilNextLaneChange = Random.Range(minTimeBetweenLaneChange, maxTimeBetweenLaneChange);
        
        SetBossDifficulty(difficulty);

        SetState(State.MoveToAttack);
        // Starting at the taunt distance makes the first MoveToAttack slide back from it.
        distanceFromPlayer = distanceFromPlayerTaunt;
        // Places the transform right away instead of waiting for the first Update.
        UpdatePositionAlive();
        damagePFXInstance = PFXPool.Get(damagePFXPrefab, damagePFXParentNode);
    }

    public void OnDestruction()
    {
        PFXPool.Return(damagePFXPrefab, damagePFXInstance);
        DestroyAttackTargets();
    }

    /// <summary>
    /// Any value other than 0, 1 or 2 leaves the count and interval unchanged, which is zero on the
    /// first call.
    /// </summary>
    private void SetBossDifficulty(int difficulty)
    {
        switch (difficulty)
        {
            case 0:
                consecutiveAttacks = consecutiveAttacksEasy;
                timeBetweenAttacks = timeBetweenAttacksEasy;
                break;
            case 1:
                consecutiveAttacks = consecutiveAttacksMedium;
                timeBetweenAttacks = timeBetweenAttacksMedium;
                break;
            case 2:
                consecutiveAttacks = consecutiveAttacksHard;
                timeBetweenAttacks = timeBetweenAttacksHard;
                break;            
        }

        // The first volley waits a full interval.
        attackCountdown = timeBetweenAttacks;
        currentDifficulty = difficulty;
    }

    /// <summary>
    /// The player's lane is ignored; only Taunting without a lane change in progress makes the boss
    /// hittable.
    /// </summary>
    public bool CanBeAttacked(int playerLane)
    {
        return state == State.Taunting && !isChangingLanes;
    }

    /// <summary>
    /// Maps popped balloons to thirds: 0 or 1 popped gives 1, 2 or 3 gives 0.66, 4 gives 0.33 and 5
    /// or more gives 0; with six balloons and two per hit it reads 1, 0.66, 0.33, 0.
    /// </summary>
    public float CurrentHealthPercentage()
    {
        if (balloonIndex < 2)
        {
            return 1;
        }

        if (balloonIndex < 4)
        {
            return 0.66f;
        }

        if (balloonIndex < 5)
        {
            return 0.33f;
        }

        return 0.0f;
    }
    
    public Transform GetProjectileTargetTransform()
    {
        return transform;
    }

    /// <summary>
    /// Does nothing while paused. While alive it runs the state machine, then lane motion, then
    /// positioning; once dead only the fall runs, and the bombs are stepped in both cases.
    /// </summary>
    private void Update()
    {
        if (isPaused)
        {
            return;
        }
        
        // All timers here advance by Track.deltaTime, not by Unity's frame time.
        stateTimer += Track.deltaTime;

        if (IsAlive())
        {
            // State machine update.
            switch (state)
            {
                case State.MoveToAttack:
                    // With the defaults, 0.5 s into a 1 s change the boss is halfway, at z = -15.
                    distanceFromPlayer = Mathf.Lerp(distanceFromPlayerTaunt, distanceFromPlayerAttack,
                        Mathf.Clamp01(stateTimer / modeChangeTime));
                    if (stateTimer >= modeChangeTime)
                    {
                        SetState(State.Attacking);
                    }

                    break;
                case State.MoveToTaunt:
                    distanceFromPlayer = Mathf.Lerp(distanceFromPlayerAttack, distanceFromPlayerTaunt,
                        Mathf.Clamp01(stateTimer / modeChangeTime));
                    if (stateTimer >= modeChangeTime)
                    {
                        SetState(State.Taunting);
                    }

                    break;
                case State.Attacking:
                    // Waits for the last throw animation to end before moving to taunt, so that
                    // volley's remaining bombs are still thrown.
                    if (attackCounter >= consecutiveAttacks && !isPerformingAttackAnimation)
                    {
                        SetState(State.MoveToTaunt);
                        attackCounter = 0;
                    }
                    else
                    {
                        UpdateAttack();
                    }

                    break;
                case State.Taunting:
                    if (stateTimer >= tauntDuration)
                    {
                        SetState(State.MoveToAttack);
                    }

                    break;
                // Left only when the hit animation's completion event calls
                // OnHitAnimationComplete.
                case State.Hit:
                    break;
            }

            UpdateLaneChange();
            
            UpdatePositionAlive();
        }
        else
        {
            UpdatePositionDead();
        }

        UpdateAttackTargets();
    }

    /// <summary>
    /// The countdown pauses during a throw; when it expires the markers are placed first and then
    /// the animation whose events launch the bombs is started.
    /// </summary>
    private void UpdateAttack()
    {
        if (!isPerformingAttackAnimation)
        {
            attackCountdown -= Track.deltaTime;
            if (attackCountdown <= 0.0f)
            {
                GenerateAttackTargets();
                
                animator.Play("Attack", 0, 0.0f);
                isPerformingAttackAnimation = true;
                attackCounter++;
                attackCountdown = timeBetweenAttacks;
            }
        }
    }

    private void UpdateLaneChange()
    {
        if (isChangingLanes)
        {
            laneChangeElapsed += Track.deltaTime;
            // 0.5 s into a 1 s change from lane 1 to lane 0 with a width of 2, this gives 0.5 and
            // lanePosition = 1.
            float time = Mathf.Clamp01(laneChangeElapsed / laneChangeTime);
            lanePosition = Mathf.Lerp(laneOffsets[currentLaneIndex], laneOffsets[targetLaneIndex], time);
            if (laneChangeElapsed >= laneChangeTime)
            {
                currentLaneIndex = targetLaneIndex;
                isChangingLanes = false;
                timeUntilNextLaneChange = Random.Range(minTimeBetweenLaneChange, maxTimeBetweenLaneChange);
            }
        }
        else
        {
            // No new change starts while waiting for the projectile or once dead, but a change
            // already under way still finishes.
            if (state == State.WaitForHit || state == State.Dead)
            {
                return;
            }

            timeUntilNextLaneChange -= Track.deltaTime;
            if (timeUntilNextLaneChange < 0.0f)
            {
                // Picks one of the two other lanes: left is index + 1 and right is index + 2, both
                // wrapping at 3, so from an edge lane the boss may move straight across to the far
                // edge.
                int left;
                if (currentLaneIndex == 0)
                {
                    left = 1;
                }
                else if (currentLaneIndex == 1)
                {
                    left = 2;
                }
                else
                {
                    left = 0;
                }

                int right;
                if (currentLaneIndex == 0)
                {
                    right = 2;
                }
                else if (currentLaneIndex == 1)
                {
                    right = 0;
                }
                else
                {
                    right = 1;
                }

                targetLaneIndex = Random.value < 0.5f ? left : right;
                laneChangeElapsed = 0.0f;
                isChangingLanes = true;
            }
        }
    }

    /// <summary>
    /// Height bobs on a sine wave, x is the lane offset minus the player's x as with markers and
    /// bombs, and z is the current distance.
    /// </summary>
    private void UpdatePositionAlive()
    {
        totalTimeAlive += Track.deltaTime;
        float heightMean = 0.5f * (heightMin + heightMax);
        // With the defaults the mean is 5 and the amplitude 1, so the height stays between 4 and
        // 6.
        float height = heightMean + (heightMax - heightMean) * Mathf.Sin(totalTimeAlive * heightOscillationSpeed);
        float x = lanePosition - player.movement.position.x;

        transform.position = new Vector3(x, height, distanceFromPlayer);
    }

    /// <summary>
    /// Until the death animation event the boss hovers as if alive; after it, the boss keeps its
    /// lane x, falls with growing speed down to y = 0 and drifts toward +z at track speed like
    /// landed bombs.
    /// </summary>
    private void UpdatePositionDead()
    {
        if (!hasReceivedDeathFallAnimationTrigger)
        {
            UpdatePositionAlive();
            return;
        }
        
        Vector3 position = transform.position;
        position.x = lanePosition - player.movement.position.x;

        fallSpeed += fallGravity * Track.deltaTime;
        position.y -= fallSpeed * Track.deltaTime;
        position.y = Mathf.Max(0.0f, position.y);

        position.z += CurrentTrackSpeed() * Track.deltaTime;
        transform.position = position;


        // stateTimer has counted since SetState(Dead), so despawnTimer is measured from the
        // killing hit, not from the start of the fall.
        if (stateTimer >= despawnTimer)
        {
            player.endlessRunner.OnBossDestroyed(true);
        }
    }

    /// <summary>
    /// Assigns the state without SetState, so stateTimer and the shield keep what the last SetState
    /// gave them, while WaitForHit stops new lane changes.
    /// </summary>
    public void OnBecomeProjectileTarget()
    {
        state = State.WaitForHit;
        
        AudioController.Play("Joker_Laugh");
    }

    /// <summary>
    /// Ignored once dead; otherwise it removes every bomb, pops up to two balloons from
    /// balloonIndex on, and enters Dead if none are left or Hit if some remain.
    /// </summary>
    public void OnHitByProjectile(Projectile projectile)
    {
        if (state == State.Dead)
        {
            return;
        }
        
        AudioController.Play("OnTrack_Explo");
        
        DestroyAttackTargets();

        // i only bounds the loop while balloonIndex does the indexing, so with five balloons and
        // balloonIndex at 4 only one balloon pops.
        for (int i = balloonIndex, times = 0; i < balloons.Count && times < 2; i++, times++)
        {
            BalloonData balloon = balloons[balloonIndex++];
            balloon.meshNode.SetActive(false);
            balloon.pfxInstance.SetActive(true);
        }

        if (balloonIndex >= balloons.Count)
        {
            SetState(State.Dead);
        }
        else
        {
            SetState(State.Hit);
        }

        HUD.BossReceivedDamage();
        
        PFXPool.Play(damagePFXInstance);
    }

    /// <summary>
    /// index is a lane slot of currentTargets set by the last GenerateAttackTargets.
    /// </summary>
    public void OnAttackAnimationEvent(int index)
    {
        BombData data = currentTargets[index];
        
        GameObject launchPosition = index % 2 == 0 ? bombLaunchPositionRight : bombLaunchPositionLeft;
        Vector3 bombPos = launchPosition.transform.position;
        Vector3 targetPos = data.target.transform.position;

        // Adding the player's x turns both points into absolute positions before the arc is
        // solved; UpdateAttackTargets subtracts it again when placing the bomb.
        bombPos.x += player.movement.position.x;
        targetPos.x += player.movement.position.x;

        BossHelpers.InitialiseParabola(bombPos, targetPos, ref data.launchDirectionXZ, ref data.launchSpeed, ref data.impactTime, bombLaunchAngleDegrees, bombFallGravity);
        
        data.launchPosition = bombPos;
        data.hasBeenLaunched = true;

        // The bomb appears at the launch point's player-relative position, and UpdateAttackTargets
        // moves it from the next frame on.
        data.bomb.transform.position = launchPosition.transform.position;
        
        data.bomb.SetActive(true);
    }

    /// <summary>
    /// Lets the volley countdown run again and allows Attacking to hand over to MoveToTaunt.
    /// </summary>
    public void OnAttackAnimationComplete()
    {
        isPerformingAttackAnimation = false;
    }

    /// <summary>
    /// Starts the fall in UpdatePositionDead and tells the runner the boss is beaten; the despawn
    /// report follows later through despawnTimer.
    /// </summary>
    public void OnDeathAnimationStartFall()
    {
        hasReceivedDeathFallAnimationTrigger = true;
        
        AudioController.Stop("VO_Joker");
        
        player.endlessRunner.OnBossDefeated();
    }

    /// <summary>
    /// Ends the Hit state by restarting the attack cycle, so a hit never leads straight back to
    /// taunting.
    /// </summary>
    public void OnHitAnimationComplete()
    {
        SetState(State.MoveToAttack);
    }

    public void OnLaneChangeAnimationComplete()
    {
    }

    public bool IsAlive()
    {
        return state != State.Dead;
    }

    /// <summary>
    /// Clears the lane slots, then for each location of a random pattern creates a marker at small
    /// scale and a hidden bomb and explosion. Marker z is the pattern distance added to the boss's
    /// current z, so distance 8 with the boss at -20 gives -12. If a pattern lists a lane twice,
    /// the later bomb takes the slot and the earlier one stays only in allTargets.
    /// </summary>
    public void GenerateAttackTargets()
    {
        int randomPatternIndex = Random.Range(0, bombPatterns.Count);
        BombPattern pattern = bombPatterns[randomPatternIndex];

        for (int i = 0; i < currentTargets.Length; i++)
        {
            currentTargets[i] = null;
        }

        for (int i = 0; i < pattern.locations.Count; i++)
        {
            float laneOffset = laneOffsets[pattern.locations[i].laneIndex];
            float distanceFromStart = pattern.locations[i].distance;
            float absoluteDistance = distanceFromStart + transform.position.z;

            BombData data = new BombData();
            data.lanePosition = laneOffset;
            data.target = Instantiate(bombTargetPrefab);
            // x here is the plain lane offset; the next UpdateAttackTargets makes it relative to
            // the player.
            data.target.transform.position = new Vector3(laneOffset, targetOffsetFromGround, absoluteDistance);
            data.target.transform.localScale = Vector3.one * targetMinScale;
            data.bomb = Instantiate(bombPrefab);
            data.bomb.SetActive(false);
            data.bombExplosion = Instantiate(bombExplosionPrefab);
            data.bombExplosion.SetActive(false);

            currentTargets[pattern.locations[i].laneIndex] = data;
            allTargets.Add(data);
        }
    }

    /// <summary>
    /// Skips destroyed entries and keeps every marker's x relative to the player. Landed bombs are
    /// carried toward the player, launched bombs advance along their arc, and markers whose bomb is
    /// not yet thrown only have their x updated.
    /// </summary>
    public void UpdateAttackTargets()
    {
        foreach (BombData data in allTargets)
        {
            if (data.target == null)
            {
                continue;
            }

            Vector3 targetPos = data.target.transform.position;
            targetPos.x = data.lanePosition - player.movement.position.x;
            data.target.transform.position = targetPos;

            if (data.hasHitGround)
            {
                Vector3 pos = data.target.transform.position;
                // Landed bombs move with the track toward +z and stop once the player is dead,
                // because CurrentTrackSpeed then returns zero.
                pos.z += CurrentTrackSpeed() * Track.deltaTime;
                data.target.transform.position = pos;
                data.bomb.transform.position = pos;
                data.bombExplosion.transform.position = pos;

                if (Vector3.Magnitude(pos - player.transform.position) < bombRadius && !data.hasHitPlayer)
                {
                    player.OnCollisionWithBomb();
                    data.hasHitPlayer = true;
                }
                if (pos.z > bombDespawnDistance)
                {
                    DestroyAttackTarget(data);
                }
                
                continue;
            }

            if (data.hasBeenLaunched)
            {
                // Flight time runs bombLaunchSpeedMultiplier times faster than the track clock.
                data.elapsedTime += bombLaunchSpeedMultiplier * Track.deltaTime;

                Vector3 newPosition = BossHelpers.SolveParabola(data.launchPosition, data.launchDirectionXZ, data.launchSpeed, bombLaunchAngleDegrees, bombFallGravity, data.elapsedTime);

                // Once the arc reaches marker height this frame's arc position is dropped, the
                // bomb snaps to the marker and the explosion replaces both.
                if (newPosition.y <= data.target.transform.position.y)
                {
                    data.bomb.transform.position = data.target.transform.position;
                    data.hasHitGround = true;
                    data.target.SetActive(false);
                    data.bomb.SetActive(false);
                    data.bombExplosion.SetActive(true);
                    
                    AudioController.Play("Joker_Explo");
                    
                    continue;
                }

                // SolveParabola works in absolute x, so the player's x is removed before placing
                // the bomb.
                newPosition.x -= player.movement.position.x;
                data.bomb.transform.position = newPosition;
                
                // The marker grows from targetMinScale at launch to targetMaxScale at impact.
                float scaleProgress = Mathf.Clamp01(data.elapsedTime / data.impactTime);
                
                // With the defaults, halfway through the flight gives 0.4 + 0.5 × 0.8 = 0.8.
                float scale = Mathf.Lerp(targetMinScale, targetMaxScale, scaleProgress);
                data.target.transform.localScale = Vector3.one * scale;
            }
        }
    }

    /// <summary>
    /// Destroys every bomb's objects and empties the list; runs on each hit and when the boss is
    /// destroyed.
    /// </summary>
    public void DestroyAttackTargets()
    {
        foreach (BombData data in allTargets)
        {
            DestroyAttackTarget(data);
        }

        allTargets.Clear();
    }

    /// <summary>
    /// Nulling the fields makes UpdateAttackTargets and ToggleDJMode skip the entry while it stays
    /// in allTargets.
    /// </summary>
    private void DestroyAttackTarget(BombData data)
    {
        Destroy(data.target);
        Destroy(data.bomb);
        Destroy(data.bombExplosion);

        data.target = null;
        data.bomb = null;
        data.bombExplosion = null;
    }

    /// <summary>
    /// Zero once the player is dead, which freezes landed bombs and the falling boss in z.
    /// </summary>
    private float CurrentTrackSpeed()
    {
        if (!player.alive)
        {
            return 0.0f;
        }

        return track.CurrentDifficultySpeed();
    }

    /// <summary>
    /// Resets stateTimer, triggers the entry animation and audio for Dead and Hit, and sets the
    /// shield: hidden in Dead, Hit, WaitForHit and Taunting, shown in every other state.
    /// </summary>
    private void SetState(State newState)
    {
        state = newState;
        stateTimer = 0.0f;

        switch (newState)
        {
            case State.Attacking:
                // Clearing the flag on entry lets the volley countdown run from the start of the
                // phase.
                isPerformingAttackAnimation = false;
                break;
            case State.Dead:
                animator.SetTrigger("Defeated");
                
                AudioController.Stop("VO_RandomGameplay");
                AudioController.Play("VO_Joker_Death");
                
                break;
            case State.Hit:
                animator.SetTrigger("Hit");
                
                AudioController.Play("Joker_Pain");
                AudioController.Stop("VO_RandomGameplay");
                AudioController.Play("VO_Joker_Pop");
                break;
        }

        if (state == State.Dead || state == State.Hit || state == State.WaitForHit || state == State.Taunting)
        {
            shieldNode.SetActive(false);
            AudioController.Stop("Ivy_Shield");
        }
        else
        {
            shieldNode.SetActive(true);
            AudioController.Play("Ivy_Shield");
        }
    }

    /// <summary>
    /// Pauses the boss and hides its bombs while DJ mode is on. On exit each bomb is shown again by
    /// its progress: the explosion if landed, the bomb if in flight and the marker if not yet
    /// landed.
    /// </summary>
    public void ToggleDJMode(bool djModeOn)
    {
        OnPause(djModeOn);
        AudioController.Stop("Ivy_Shield");
        AudioController.Play("Joker_Laugh");

        if (djModeOn)
        {
            cachedPosition = transform.position;
            // Moves the boss far out of view; the saved position is restored when DJ mode ends.
            transform.position = Vector3.one * 100000.0f;
        }
        else
        {
            transform.position = cachedPosition;
        }

        foreach (BombData data in allTargets)
        {
            if (data == null || data.target == null)
            {
                continue;
            }

            if (djModeOn)
            {
                data.bombExplosion.SetActive(false);
                data.bomb.SetActive(false);
                data.target.SetActive(false);
            }
            else
            {
                data.bombExplosion.SetActive(data.hasHitGround);
                data.bomb.SetActive(data.hasBeenLaunched && !data.hasHitGround);
                data.target.SetActive(!data.hasHitGround);
            }
        }
    }

    /// <summary>
    /// isPaused stops Update, and UnityUtil.PauseObject is applied to the whole boss object.
    /// </summary>
    public void OnPause(bool pause)
    {
        isPaused = pause;
        UnityUtil.PauseObject(gameObject, pause);
    }

    /// <summary>
    /// Editor sphere coloured by difficulty: red for easy, green for medium, blue for hard or any
    /// other value.
    /// </summary>
    public void OnDrawGizmos()
    {
        Gizmos.color = currentDifficulty == 0 ? Color.red : (currentDifficulty == 1 ? Color.green : Color.blue);
        Gizmos.DrawWireSphere(transform.position, 2.0f);
    }
}
