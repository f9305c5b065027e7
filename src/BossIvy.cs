/*
 * Drives a boss that keeps a set distance from the player and throws seeds that land as track
 * obstacles, using a timed state machine. OnCreation caches the player and track, builds the lane
 * offsets, sets the difficulty and enters Intro. After that, Update advances the state, eases her
 * distance after hits and moves every seed and ground target. Each ReadyAttack draws a pattern of
 * ground targets with hidden seeds. The SeedsThrown animation event launches the seeds on
 * parabolas, and UpdateAttackTargets turns each landing into a pooled obstacle on the track chunk
 * beneath it. After a set number of attacks she lowers her shield and taunts; each hit costs
 * health and brings her closer, and at zero health she dies, drifts with the track and reports her
 * removal.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossIvy : MonoBehaviour, BossInterface
{
    private Player player;
    private Track track;

    // -----------------------------------------------------------

    private enum State
    {
        Intro,
        ReadyAttack,
        Attacking,
        AttackWait,
        Taunting,
        WaitForHit,
        Hit,
        Dead
    }

    private State state;
    private float stateTimer;

    // -----------------------------------------------------------

    [Header("Animation")]
    public Animator animator;
    public GameObject shield;
    public GameObject meshNode;

    /// <summary>
    /// Attacks before a taunt, taken from the difficulty tier; counted by attackCounter, which each
    /// ReadyAttack raises.
    /// </summary>
    private int consecutiveAttacks;
    private int attackCounter;
    /// <summary>
    /// Distance eased from and toward after a hit, plus the seconds spent easing; set by
    /// TriggerSlowDown.
    /// </summary>
    private float slowDownStartDistance;
    private float slowDownTargetDistance;
    private float slowDownElapsed;
    private bool isSlowingDown;
    /// <summary>
    /// Random length of the current taunt, drawn when Taunting starts.
    /// </summary>
    private float tauntDuration;
    /// <summary>
    /// Set on entering Taunting and cleared by OnBecomeProjectileTarget, which also moves her to
    /// WaitForHit.
    /// </summary>
    private bool canLeaveTauntState;
    public float despawnTimer = 2f;

    // -----------------------------------------------------------

    [Header("Behaviour")]
    public int consecutiveAttacksEasy = 2;
    public int consecutiveAttacksMedium = 4;
    public int consecutiveAttacksHard = 7;

    public float timeBetweenAttacksEasy = 2f;
    public float timeBetweenAttacksMedium = 1.5f;
    public float timeBetweenAttacksHard = 1f;
    /// <summary>
    /// Seconds spent in AttackWait before the next ReadyAttack; stays at 2 for tiers outside 0 to
    /// 2.
    /// </summary>
    private float timeBetweenAttacks = 2f;

    /// <summary>
    /// SetBossDifficulty scales this in place, so it must run only once per boss.
    /// </summary>
    private float readyAttackDuration = 0.75f;
    private float readyAttackPlaybackSpeed = 1f;

    public float slowDownDuration = 2f;
    public float minTauntDuration = 3f;
    public float maxTauntDuration = 5f;

    public int maxHealth = 3;

    private float timeUntilNextAttack;
    private float readyAttackTimerRemaining;
    private float totalTimeAlive = 0f;

    private bool isPaused;

    private int healthRemaining;

    // -----------------------------------------------------------

    [Header("Positioning")]
    public float distanceFromPlayerMaxHealth = -20f;
    /// <summary>
    /// Together with the full-health distance above, sets the range TriggerSlowDown eases along as
    /// health falls.
    /// </summary>
    public float distanceFromPlayerMinHealth = -10f;
    public float heightOffset = 3f;

    private float distanceFromPlayer;

    private float[] laneOffsets; // Store the lane offsets for easy transition math

    private Vector3 cachedPosition;

    // -----------------------------------------------------------

    [Header("Attack")]
    public GameObject seedPrefab;
    public GameObject seedLaunchLocator;

    public float seedLaunchAngleDegrees = 45f;
    public float seedLaunchSpeedMultiplier = 2f;
    public float seedFallGravity = 9.8f;

    public List<IvyAttackPattern> obstaclePatterns;
    public float targetOffsetFromGround = 0.05f;
    private int lastAttackPattern = -1;

    /// <summary>
    /// One entry per seed across every pattern generated. Landed or destroyed entries stay in the
    /// list with a null targetDisplay and are skipped, and only DestroyAttackTargets empties the
    /// list.
    /// </summary>
    private List<IvySeedObstacleData> obstacleData = new List<IvySeedObstacleData>();

    // -----------------------------------------------------------

    [Header("Targets")]
    public GameObject bombTargetPrefab;

    // -----------------------------------------------------------

    [Header("Damage PFX")]
    public GameObject damagePFXPrefab;
    public GameObject damagePFXParentNode;
    private GameObject damagePFXInstance;

    private int difficultyLevel;
    // -----------------------------------------------------------

    public void OnCreation(GameEndlessRunner runner, int difficulty) {
        player = runner.player;
        track = runner.track;

        laneOffsets = new float[] { track.laneWidth, 0f, -track.laneWidth };

        healthRemaining = maxHealth;

        damagePFXInstance = PFXPool.Get(damagePFXPrefab, damagePFXParentNode);

        // She starts at the full-health distance, and hits move her from here.
        distanceFromPlayer = distanceFromPlayerMaxHealth;

        SetBossDifficulty(difficulty);
        SetState(State.Intro);
        UpdatePositionAlive();
    }

    public void OnDestruction() {
        PFXPool.Return(damagePFXPrefab, damagePFXInstance);
        // Seeds and targets still out are destroyed along with the boss.
        DestroyAttackTargets();
    }

    private void SetBossDifficulty(int difficulty) {
        switch(difficulty) {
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

        // With the default times, easy gives 2/2 = 1, medium gives 1.5/2 = 0.75 and hard gives 1/2
        // = 0.5, the clamp floor. A readyAttackDuration of 0.75 then becomes 0.75, 0.5625 or 0.375
        // s.
        readyAttackPlaybackSpeed = Mathf.Clamp((timeBetweenAttacks / timeBetweenAttacksEasy), 0.5f, 1f); // Speed up animation to align with attack
        readyAttackDuration *= readyAttackPlaybackSpeed;

        difficultyLevel = difficulty;
    }

    public float CurrentHealthPercentage() {
        return (float)healthRemaining / maxHealth;
    }

    public Transform GetProjectileTargetTransform() {
        return meshNode.transform;
    }

    // -----------------------------------------------------------

    private void Update() {
        if(isPaused) {
            return;
        }
        stateTimer += Track.deltaTime;

        if(IsAlive()) {
            switch(state) {
                // The wind-up lasts the scaled duration, then Attacking starts; the Attack
                // animation's end event decides what follows.
                case State.ReadyAttack:
                    if(stateTimer >= readyAttackDuration) {
                        SetState(State.Attacking);
                    }
                    break;
                case State.AttackWait:
                    if(stateTimer >= timeBetweenAttacks) {
                        SetState(State.ReadyAttack);
                    }
                    break;
                // Hit ends after slowDownDuration or on the hit animation's end event, whichever
                // comes first.
                case State.Hit:
                    distanceFromPlayer = Mathf.Lerp(slowDownStartDistance, slowDownTargetDistance, (stateTimer / slowDownDuration));
                    if(stateTimer >= slowDownDuration) {
                        SetState(State.ReadyAttack);
                    }
                    break;
                case State.Taunting:
                    if(stateTimer >= tauntDuration && canLeaveTauntState) {
                        shield.SetActive(true);
                        AudioController.Play("Ivy_Shield");
                        AudioController.Play("Ivy_Shield_On");

                        SetState(State.ReadyAttack);
                    }
                    break;
            }
            // UpdateSlowDown runs after the switch, so its value, measured by its own timer, is
            // the distance placed this frame.
            UpdateSlowDown();
            UpdatePositionAlive();
        }
        else {
            UpdatePositionDead();
        }

        // Seeds keep flying and landing even after she is defeated.
        UpdateAttackTargets();
    }

    private void UpdatePositionAlive() {
        totalTimeAlive += Track.deltaTime;

        // While alive, she sits at x 0 and heightOffset above the track, at the current distance.
        transform.position = new Vector3(0f, heightOffset, distanceFromPlayer);
    }

    private void UpdatePositionDead() {
        Vector3 newPosition = transform.position;

        // Once dead, her centre position is offset by the player's x, and z follows the track
        // speed, which is 0 after the player dies.
        newPosition.x = 0f - player.movement.position.x;
        newPosition.z += CurrentTrackSpeed() * Track.deltaTime;

        transform.position = newPosition;

        // stateTimer was reset on entering Dead, so this fires despawnTimer seconds after the
        // killing hit.
        if(stateTimer >= despawnTimer) {
            player.endlessRunner.OnBossDestroyed(true);
        }
    }

    /// <summary>
    /// Called through BossIvyAnimationResponder.AnimEnd. Attacking is the only case that ends a
    /// volley: it chooses a taunt after consecutiveAttacks volleys and a wait otherwise.
    /// </summary>
    public void OnAnimationComplete() {
        switch(state) {
            case State.Intro:
                SetState(State.ReadyAttack);
                break;
            case State.Attacking:
                if(attackCounter >= consecutiveAttacks) {
                    SetState(State.Taunting);
                    attackCounter = 0;
                }
                else {
                    SetState(State.AttackWait);
                }
                break;
            case State.Hit:
                shield.SetActive(true);
                AudioController.Play("Ivy_Shield");
                AudioController.Play("Ivy_Shield_On");

                SetState(State.ReadyAttack);
                break;
        }
    }

    public bool IsAlive() {
        return (state != State.Dead);
    }

    private float CurrentTrackSpeed() {
        return player.alive ? track.CurrentDifficultySpeed() : 0;
    }

    public void ToggleDJMode(bool djModeOn) {
        OnPause(djModeOn);
        if(djModeOn) {
            // Parked far from the track while DJ mode is on, and put back afterwards.
            cachedPosition = transform.position;
            transform.position = Vector3.one * 100000f;
        }
        else {
            transform.position = cachedPosition;
        }
        // Entries whose seed has been destroyed are skipped. Unthrown seeds other than the last,
        // the one waiting at the launch point, stay hidden when DJ mode ends.
        for(int i = 0; i < obstacleData.Count; i++) {
            if(obstacleData[i].targetDisplay == null) {
                continue;
            }

            obstacleData[i].targetDisplay.SetActive(!djModeOn);
            obstacleData[i].throwHelper.gameObject.SetActive(!djModeOn && (obstacleData[i].hasBeenThrown || (i == obstacleData.Count - 1)));
        }
        AudioController.Stop("Ivy_Shield");
    }

    public void OnPause(bool pause) {
        isPaused = pause;
        UnityUtil.PauseObject(this.gameObject, pause);
    }

    public bool CanBeAttacked(int playerLane) {
        // Only a taunting boss can be targeted; once OnBecomeProjectileTarget moves her to
        // WaitForHit, this returns false.
        return (state == State.Taunting);
    }

    public void OnBecomeProjectileTarget() {
        canLeaveTauntState = false;
        // WaitForHit has no Update case, so the state machine waits for OnHitByProjectile.
        SetState(State.WaitForHit);
    }

    public void OnHitByProjectile(Projectile projectile) {
        if(state == State.Dead) {
            return;
        }

        AudioController.Play("OnTrack_Explo");
        AudioController.Play("Ivy_Pain");

        HUD.BossReceivedDamage();
        PFXPool.Play(damagePFXInstance);

        // With maxHealth 3 and damage 1, the third hit takes her to 0 and she dies.
        healthRemaining -= projectile.projectileDamage;

        if(healthRemaining <= 0) {
            player.endlessRunner.OnBossDefeated();
            SetState(State.Dead);
            AudioController.Stop("Ivy_Shield");
        }
        else {
            SetState(State.Hit);
        }
    }

    // -----------------------------------------------------------

    private void SetState(State newState) {
        state = newState;
        stateTimer = 0f;
        // Every state starts at normal animation speed; only ReadyAttack changes it.
        animator.speed = 1f;

        switch(newState) {
            case State.ReadyAttack:
                animator.speed = readyAttackPlaybackSpeed; // speed up animation to align with attack
                animator.SetTrigger("ReadyAttack");
                // A volley counts when its wind-up starts: with consecutiveAttacks 2, the end of
                // the second Attacking leads to a taunt.
                attackCounter += 1;
                // Targets appear at the start of the wind-up, before the seeds are thrown.
                GenerateAttackTargets();
                break;
            case State.Attacking:
                animator.SetTrigger("Attack");
                break;
            case State.Dead:
                animator.SetTrigger("Defeated");
                break;
            case State.Intro:
                animator.SetTrigger("Intro");
                break;
            case State.Hit:
                animator.SetTrigger("Hit");
                TriggerSlowDown();
                break;
            case State.Taunting:
                animator.SetTrigger("Taunt");

                shield.SetActive(false);
                AudioController.Stop("Ivy_Shield");
                AudioController.Play("Ivy_Shield_Stop");

                // A taunt lasts between minTauntDuration and maxTauntDuration, 3 to 5 s by
                // default.
                tauntDuration = Random.Range(minTauntDuration, maxTauntDuration);
                canLeaveTauntState = true; // enable boss shield->vulnerable weakness return state
                break;
        }
    }

    public void GenerateAttackTargets() {
        // The pattern index comes from RandomNoRepeat, given the count and the previous index, and
        // is kept for the next call.
        lastAttackPattern = MathUtil.RandomNoRepeat(obstaclePatterns.Count, lastAttackPattern);
        IvyAttackPattern attackPattern = obstaclePatterns[lastAttackPattern];

        int lastSeedIndex = -1;

        for(int i = 0; i < attackPattern.locations.Count; i++) {
            // Locations without an obstacle prefab are skipped and produce no target.
            if(attackPattern.locations[i].obstacle == null) {
                continue;
            }
            // laneIndex must be 0 to 2; index 0 is +laneWidth.
            float attackLocationX = laneOffsets[attackPattern.locations[i].laneIndex];
            // Depth is measured from the boss: a distance of 5 with the boss at -20 puts the
            // target at z -15.
            float targetZ = attackPattern.locations[i].distance + transform.position.z;

            IvySeedObstacleData data = new IvySeedObstacleData();
            data.lanePosition = attackLocationX;
            data.offsetFromPlayer = this.distanceFromPlayer - attackPattern.locations[i].distance;

            // Ground Display
            data.targetDisplay = Instantiate(bombTargetPrefab);
            // This x is the track-space lane offset; UpdateAttackTargets re-offsets it by the
            // player's x each frame.
            data.targetDisplay.transform.position = new Vector3(attackLocationX, targetOffsetFromGround, targetZ);

            // Seed Display
            data.throwHelper = new BossThrowHelper();
            data.throwHelper.gameObject = Instantiate(seedPrefab);
            // Seeds wait hidden under the launch locator until they are thrown; lastSeedIndex
            // below indexes the whole list, which may still hold entries from earlier volleys.
            data.throwHelper.gameObject.transform.SetParent(seedLaunchLocator.transform, false);
            data.throwHelper.gameObject.SetActive(false);
            data.throwHelper.transform = data.throwHelper.gameObject.transform;

            data.obstaclePrefab = attackPattern.locations[i].obstacle;
            data.hasBeenThrown = false;
            lastSeedIndex = obstacleData.Count;
            obstacleData.Add(data);
        }

        // set latest seed to visible
        if(lastSeedIndex >= 0) {
            obstacleData[lastSeedIndex].throwHelper.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Called from the animation event; launches every entry not yet thrown, including any left
    /// over from earlier volleys.
    /// </summary>
    public void SeedsThrown() {
        foreach(IvySeedObstacleData data in obstacleData) {
            if(data.hasBeenThrown) {
                continue;
            }

            Vector3 launchOrigin = seedLaunchLocator.transform.position;
            Vector3 launchTarget = data.targetDisplay.transform.position;
            // Adding the player's x puts both points in track space, which UpdateAttackTargets
            // undoes when it subtracts the player's x from each solved position.
            launchOrigin.x += player.movement.position.x;
            launchTarget.x += player.movement.position.x;

            float flightTime = 0f;
            // InitialiseParabola fills in the launch direction and speed by reference, for the
            // given angle and gravity.
            BossHelpers.InitialiseParabola(launchOrigin, launchTarget, ref data.throwHelper.launchDirectionXZ, ref data.throwHelper.launchSpeed, ref flightTime, seedLaunchAngleDegrees, seedFallGravity);

            data.throwHelper.launchPosition = launchOrigin;

            // Unparenting stops the seed following the boss while in flight; it is then reset to
            // the launch point.
            data.throwHelper.gameObject.transform.SetParent(null, true);
            data.throwHelper.gameObject.transform.position = seedLaunchLocator.transform.position;

            data.throwHelper.gameObject.SetActive(true);

            data.hasBeenThrown = true;
        }
    }

    public void UpdateAttackTargets() {
        foreach(IvySeedObstacleData data in obstacleData) {
            // Landed or destroyed entries are skipped.
            if(data.targetDisplay == null) {
                continue;
            }

            Vector3 newPosition = data.targetDisplay.transform.position;
            newPosition.x = data.lanePosition - player.movement.position.x;
            data.targetDisplay.transform.position = newPosition;

            if(data.hasBeenThrown) {
                // The multiplier speeds up the flight: with a value of 2, each second of play
                // advances the parabola by two seconds.
                data.throwHelper.elapsedTime += (seedLaunchSpeedMultiplier * Track.deltaTime);

                Vector3 seedPosition = BossHelpers.SolveParabola(data.throwHelper.launchPosition, data.throwHelper.launchDirectionXZ, data.throwHelper.launchSpeed,
                                                                                    seedLaunchAngleDegrees, seedFallGravity, data.throwHelper.elapsedTime);

                // A seed lands on the first frame it drops to the target's height, which is
                // targetOffsetFromGround above the track.
                if(seedPosition.y <= data.targetDisplay.transform.position.y) {
                    // The obstacle goes at the target marker's current x and at ground level.
                    seedPosition.x = data.targetDisplay.transform.position.x;
                    seedPosition.y = 0f;

                    TrackChunk_New chunk = player.endlessRunner.track.CalculateParentChunk(seedPosition);
                    // If no chunk contains the landing point, no obstacle is taken from the pool,
                    // but the target is still destroyed.
                    if(chunk) {
                        TrackObject trackObject = TrackObjectPool.Get(data.obstaclePrefab);
                        chunk.trackObjects.Add(trackObject);
                        // Parenting with world position kept, then setting the position, puts the
                        // obstacle exactly at the landing point inside the chunk.
                        trackObject.transform.SetParent(chunk.transform, true);
                        trackObject.transform.position = seedPosition;
                        trackObject.OnInitialised(chunk);
                        AudioController.Play("Ivy_Plant_Impact");
                    }

                    // Target and seed are destroyed on landing, and the entry stays in the list
                    // with nulls.
                    DestroyAttackTarget(data);
                }
                else {
                    // In flight, the seed is drawn relative to the player, like the targets.
                    seedPosition.x -= player.movement.position.x;
                    data.throwHelper.transform.position = seedPosition;
                }
            }
        }
    }

    public void DestroyAttackTargets() {
        foreach(IvySeedObstacleData data in obstacleData) {
            DestroyAttackTarget(data);
        }

        obstacleData.Clear();
    }

    /// <summary>
    /// The null check makes repeated calls harmless, which DestroyAttackTargets relies on for
    /// entries that have already landed.
    /// </summary>
    private void DestroyAttackTarget(IvySeedObstacleData data) {
        if(data.targetDisplay == null) {
            return;
        }

        Destroy(data.targetDisplay);
        Destroy(data.throwHelper.gameObject);

        data.targetDisplay = null;
        data.throwHelper.gameObject = null;
    }

    private void TriggerSlowDown() {
        isSlowingDown = true;
        slowDownElapsed = 0f;

        slowDownStartDistance = distanceFromPlayer;
        // healthRemaining is already reduced when Hit starts. With maxHealth 3 and distances of
        // -20 and -10, the first hit leaves 2 and t = 1/3, giving about -13.33; the second leaves
        // 1 and t = 0, giving -10.
        slowDownTargetDistance = Mathf.Lerp(distanceFromPlayerMinHealth, distanceFromPlayerMaxHealth, (healthRemaining - 1f) / maxHealth);
    }

    private void UpdateSlowDown() {
        if(isSlowingDown) {
            slowDownElapsed += Track.deltaTime;
            // Easing stops after slowDownDuration, and the final frame still writes the clamped
            // end value.
            isSlowingDown = (slowDownElapsed < slowDownDuration);
            distanceFromPlayer = Mathf.Lerp(slowDownStartDistance, slowDownTargetDistance, (slowDownElapsed / slowDownDuration));
        }
    }

    public void OnDrawGizmos() {
        // Tier 0 is red, 1 is green and any other tier is blue.
        Gizmos.color = (difficultyLevel == 0 ? Color.red : (difficultyLevel == 1 ? Color.green : Color.blue));
        Gizmos.DrawWireSphere(transform.position, 2f);
    }

    // -----------------------------------------------------------
}
