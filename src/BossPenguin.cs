/*
 * Runs a lane-switching boss that stays a fixed distance from the player and throws minions, then
 * coins, into the three lanes. Update drives a small state machine each frame: it may order a
 * minion attack, start a lane change or start a throw, and then repositions the boss. Callbacks
 * forwarded by BossPenguinAnimationResponder (throw release, throw end, lane change end) finish
 * those states. Thrown objects fly in world space as BossThrowHelper entries until they land and
 * are handed to a track chunk. The minions array has one slot per lane, and once maxMinionsToSpawn
 * minions are destroyed the shield drops and the first projectile hit defeats the boss.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossPenguin : MonoBehaviour, BossInterface
{
    private enum State
    {
        Intro = 0,
        Idle,
        LaneChange,
        Throw,
        Dead
    }

    /// <summary>
    /// Idle is the only state from which a lane change or a throw can start; stateTimer is reset
    /// only on entering Dead, where it times the despawn.
    /// </summary>
    private State state = State.Idle;
    private float stateTimer = 0f;
    [Header("Behaviour")]
    public float minTimeBetweenLaneChange = 2f;
    public float maxTimeBetweenLaneChange = 4f;
    public float minTimeBetweenCoinThrow = 1f;
    public float maxTimeBetweenCoinThrow = 2f;
    public float laneChangeTime = 1f;
    public float throwAngleDegrees = 45f;
    public float throwSpeedMultiplier = 2f;
    public float throwGravity = 10f;
    /// <summary>
    /// Target z of thrown objects; its magnitude is also the track distance beyond the player's kit
    /// distance at which they are attached on landing.
    /// </summary>
    public float throwOffsetFromPlayer = -8f;
    /// <summary>
    /// Total minions thrown over the fight for each difficulty; SetBossDifficulty copies one into
    /// maxMinionsToSpawn, which also sets how many kills drop the shield.
    /// </summary>
    public int maxMinionsToSpawnEasy = 6;
    public int maxMinionsToSpawnMedium = 10;
    public int maxMinionsToSpawnHard = 14;
    public float chanceForDualMinionAttackEasy = 0.1f;
    public float chanceForDualMinionAttackMedium = 0.1f;
    public float chanceForDualMinionAttackHard = 0.1f;
    /// <summary>
    /// Index of the last solo minion attacker, passed back to RandomNoRepeat; in the three-minion
    /// dual attack it holds the index that sits out instead.
    /// </summary>
    private int lastAttackChoice = -1;
    public float despawnTimer = 3f;
    [Header("Positioning")]
	public float offsetFromPlayer = 10f;
    /// <summary>
    /// Local x for each lane index: 0 is +laneWidth, 1 is centre, 2 is -laneWidth. Filled in
    /// OnCreation.
    /// </summary>
    private float[] laneOffsets;
    /// <summary>
    /// Starts in the centre lane and changes only when a lane change is committed.
    /// </summary>
    private int currentLaneIndex = 1;
    private float totalTimeAlive = 0f;
    [Header("Animation")]
    public Animator animator;
    public GameObject shield;
    private bool isProjectileTarget = false;
    private bool isPaused = false;
    private float timeUntilNextLaneChange = 0f;
    private float timeUntilNextCoin = 0f;
    private int currentHealth;
    [Header("Throw")]
    public GameObject throwLaunchNode;
    private bool isThrowingMinion = false;
    private int throwTargetLane;
    /// <summary>
    /// Objects currently in flight; finished entries go through throwHelpersToRemove and are
    /// removed after the loop, so the list is not changed while it is iterated.
    /// </summary>
    private List<BossThrowHelper> throwHelpers;
    private List<BossThrowHelper> throwHelpersToRemove;
    [Header("Coins")]
    public GameObject coinPrefab;
    [Header("Minions")]
    public GameObject minionPrefab;
    /// <summary>
    /// One slot per lane index; a slot is filled when the throw is released, so a minion still in
    /// the air already counts in CurrentMinionCount.
    /// </summary>
    private BossPenguinMinion[] minions;
    private int minionsSpawnedSoFar = 0;
    private bool isVulnerable = false;
    private int minionsDestroyed = 0;
    /// <summary>
    /// Number of boss-ordered minion attacks still running; StartMinionAttack waits until
    /// MinionAttackFinished brings it back to zero.
    /// </summary>
    private int minionsAttackCount = 0;
    private float chanceForDualMinionAttack = 0.1f;
    private int maxMinionsToSpawn = 6;
    private int difficultyLevel = 0;
    [Header("Damage PFX")]
    public GameObject damagePFXPrefab;
    public GameObject damagePFXParentNode;
    private GameObject damagePFXInstance;
    
    public Player player { get; private set; }
    public Track track { get; private set; }

    /// <summary>
    /// Boss x in lane space, blended between lane offsets during a lane change; the rendered x
    /// subtracts the player's x.
    /// </summary>
    private float lanePosition;
    private float laneChangeElapsed;
    private int targetLaneIndex;
    private Vector3 cachedPosition;

    /// <summary>
    /// Must run before the first Update: it builds the lane table, the slot array and the helper
    /// lists, applies the difficulty before anything reads maxMinionsToSpawn, and goes straight to
    /// Idle with fresh timers.
    /// </summary>
    public void OnCreation(GameEndlessRunner endlessRunner, int difficulty)
    {
        this.player = endlessRunner.player;
        this.track = endlessRunner.track;
        this.laneOffsets = new float[] { track.laneWidth, 0f, -track.laneWidth };
        this.minions = new BossPenguinMinion[3];
        this.throwHelpers = new List<BossThrowHelper>();
        this.throwHelpersToRemove = new List<BossThrowHelper>();
        this.SetBossDifficulty(difficulty);
        this.OnIntroAnimationComplete();
        // The damage effect is fetched once here, played on defeat and returned in OnDestruction.
        this.damagePFXInstance = PFXPool.Get(this.damagePFXPrefab, this.damagePFXParentNode);
    }

    public void OnIntroAnimationComplete()
    {
        this.timeUntilNextLaneChange = Random.Range(this.minTimeBetweenLaneChange, this.maxTimeBetweenLaneChange);
        this.timeUntilNextCoin = Random.Range(this.minTimeBetweenCoinThrow, this.maxTimeBetweenCoinThrow);
        this.state = State.Idle;
    }

    /// <summary>
    /// Tears down everything the boss placed: each living minion, whose own teardown reports back
    /// through OnMinionDestroyed and clears its slot, and each object still in flight.
    /// </summary>
    public void OnDestruction()
    {
        PFXPool.Return(this.damagePFXPrefab, this.damagePFXInstance);

        for (int i = 0; i < this.minions.Length; ++i)
        {
            if (this.minions[i] != null)
            {
                this.minions[i].OnDestroyTrackObject();
            }
        }

        for (int i = 0; i < this.throwHelpers.Count; ++i)
        {
            this.throwHelpers[i].trackObject.OnDestroyTrackObject();
        }
    }

    /// <summary>
    /// Clears the slot so UpdateThrow can refill that lane, and counts the kill. With the default
    /// easy quota of 6, the sixth kill hides the shield.
    /// </summary>
    public void OnMinionDestroyed(BossPenguinMinion minion)
    {
        for (int i = 0; i < this.minions.Length; ++i)
        {
            if (this.minions[i] == minion)
            {
                this.minions[i] = null;
            }
        }

        this.minionsDestroyed++;
        this.isVulnerable = this.minionsDestroyed >= this.maxMinionsToSpawn;
        this.shield.SetActive(!this.isVulnerable);
    }

    public bool CanBeAttacked(int playerLane)
    {
        // The boss is targetable only when unshielded, in Idle or Throw (not mid lane change or
        // dead), and only if no projectile is already committed to it.
        return (this.isVulnerable && (this.state == State.Idle || this.state == State.Throw) && !this.isProjectileTarget);
    }

    public float CurrentHealthPercentage()
    {
        if (this.state == State.Dead)
        {
            return 0f;
        }

        // One extra slice is kept for the boss itself, e.g. quota 6 with 3 kills gives 1 - 3/7 ≈
        // 0.57, and 6 kills still leaves 1/7; only Dead reports 0.
        return Mathf.Clamp01(1f - ((float)this.minionsDestroyed / (this.maxMinionsToSpawn + 1)));
    }

    public Transform GetProjectileTargetTransform()
    {
        return this.transform;
    }

    /// <summary>
    /// Besides blocking further targeting, this flag makes UpdateLaneChange return early, so the
    /// boss holds its lane while the shot travels.
    /// </summary>
    public void OnBecomeProjectileTarget()
    {
        this.isProjectileTarget = true;
    }

    /// <summary>
    /// Any hit defeats the boss outright; the Dead guard keeps OnBossDefeated and the HUD update
    /// from firing a second time if another projectile arrives.
    /// </summary>
    public void OnHitByProjectile(Projectile projectile)
    {
        if (this.state == State.Dead)
        {
            return;
        }

        this.state = State.Dead;
        this.stateTimer = 0f;
        this.animator.SetTrigger("Defeated");
        HUD.BossReceivedDamage();
        this.player.endlessRunner.OnBossDefeated();
        PFXPool.Play(damagePFXInstance);
    }

    /// <summary>
    /// Order matters: a lane change chosen this frame leaves Idle before UpdateThrow checks, so
    /// lane changes win over throws, and position is set after the lane blend. Objects in flight
    /// keep moving after the boss dies.
    /// </summary>
    public void Update()
	{
        if (this.isPaused)
        {
            return;
        }

        this.stateTimer += Track.deltaTime;

        if (this.state == State.Intro)
        {
            this.UpdatePositionAlive();
            return;
        }
        else if (this.state == State.Dead)
        {
            this.UpdatePositionDead();
        }
        else
        {
            this.StartMinionAttack();
            this.UpdateLaneChange();
            this.UpdateThrow();
            this.UpdatePositionAlive();
        }

        this.UpdateThrowHelpers();
    }

    /// <summary>
    /// Keeps the boss offsetFromPlayer along z and shifts x by the player's x, e.g. lanePosition 0
    /// with the player at x 1.5 places the boss at x -1.5.
    /// </summary>
    private void UpdatePositionAlive()
    {
        this.totalTimeAlive += Track.deltaTime;
        float xOffset = this.lanePosition - this.player.movement.position.x;
        this.transform.position = new Vector3(xOffset, 0f, this.offsetFromPlayer);
    }

    /// <summary>
    /// Keeps the lane alignment but slides along +z at track speed (zero once the player is dead);
    /// once despawnTimer seconds have passed in Dead it asks the runner to remove it.
    /// </summary>
    private void UpdatePositionDead()
    {
        Vector3 newPosition = this.transform.position;
        newPosition.x = this.lanePosition - this.player.movement.position.x;
        newPosition.z += this.CurrentTrackSpeed() * Track.deltaTime;
        this.transform.position = newPosition;

        if (this.stateTimer >= this.despawnTimer)
        {
            player.endlessRunner.OnBossDestroyed(true);
        }
    }

    private void UpdateLaneChange()
    {
        // The countdown runs in every live state, but a move starts only from Idle, so a countdown
        // that expires mid-throw starts the move on the first Idle frame.
        this.timeUntilNextLaneChange -= Track.deltaTime;
        if (this.timeUntilNextLaneChange < 0f && this.state == State.Idle)
        {
            if (this.isProjectileTarget)
            {
                return;
            }

            int minionCount = this.CurrentMinionCount();
            int newLane = -1;

            // With no minions or all three, the boss moves to either of the other two lanes at
            // random, e.g. from lane 1 to lane 2 or lane 0.
            if (minionCount == 0 || minionCount == this.minions.Length)
            {
                int nextLane = this.currentLaneIndex == 0 ? 1 : (this.currentLaneIndex == 1 ? 2 : 0);
                int laneAfterNext = this.currentLaneIndex == 0 ? 2 : (this.currentLaneIndex == 1 ? 0 : 1);
                newLane = Random.value < 0.5f ? nextLane : laneAfterNext;
            }
            else if (minionCount == 1)
            {
                // With one minion, the boss moves into that minion's lane only if it is not
                // already there; otherwise newLane stays -1.
                if (this.minions[this.currentLaneIndex] == null)
                {
                    for (int i = 0; i < this.minions.Length; ++i)
                    {
                        if (this.minions[i] != null)
                        {
                            newLane = i;
                        }
                    }
                }
            }
            else if (minionCount == 2)
            {
                // Here i is the empty slot and the other two are minion lanes. From the empty lane
                // the boss picks either; from a minion lane it swaps to the other, e.g. slot 0
                // empty and boss in lane 1 gives lane 2.
                for (int i = 0; i < this.minions.Length; ++i)
                {
                    if (this.minions[i] == null)
                    {
                        int firstMinionLane = (i + 1) % this.minions.Length;
                        int secondMinionLane = (i + 2) % this.minions.Length;
                        if (this.currentLaneIndex == i)
                        {
                            newLane = Random.value < 0.5f ? firstMinionLane : secondMinionLane;
                        }
                    
                        if (this.currentLaneIndex == firstMinionLane)
                        {
                            newLane = secondMinionLane;
                        }

                        if (this.currentLaneIndex == secondMinionLane)
                        {
                            newLane = firstMinionLane;
                        }
                    }
                }
            }

            // -1 means stay put; the countdown is rerolled so the check runs again later.
            if (newLane != -1)
            {
                this.targetLaneIndex = newLane;
                this.laneChangeElapsed = 0f;
                this.state = State.LaneChange;
                // A higher index counts as right, so moving 0→1 or 1→2 plays SwipeRight.
                this.animator.SetTrigger(this.targetLaneIndex >= this.currentLaneIndex ? "SwipeRight" : "SwipeLeft");
            }
            else
            {
                this.timeUntilNextLaneChange = Random.Range(this.minTimeBetweenLaneChange, this.maxTimeBetweenLaneChange);
            }
        }
        else if (this.state == State.LaneChange)
        {
            this.laneChangeElapsed += Track.deltaTime;
            // The blend reaches the target after laneChangeTime, but the state stays LaneChange
            // until the completion callback or, failing that, twice laneChangeTime (2 s with the
            // default 1 s).
            float t = Mathf.Clamp01(this.laneChangeElapsed / this.laneChangeTime);
            this.lanePosition = Mathf.Lerp(this.laneOffsets[this.currentLaneIndex], this.laneOffsets[this.targetLaneIndex], t);

            if (this.laneChangeElapsed > this.laneChangeTime * 2f)
            {
                this.OnLaneChangeAnimationComplete();
            }
        }
    }

    /// <summary>
    /// currentLaneIndex changes only here, so during the blend it still names the lane being left.
    /// </summary>
    public void OnLaneChangeAnimationComplete()
    {
        this.state = State.Idle;
        this.currentLaneIndex = this.targetLaneIndex;
        this.timeUntilNextLaneChange = Random.Range(this.minTimeBetweenLaneChange, this.maxTimeBetweenLaneChange);
    }

    /// <summary>
    /// Minions come first: while fewer than maxMinionsToSpawn have been thrown, an Idle frame
    /// throws into the first empty slot, and nothing is thrown while all three slots are full.
    /// Coins start only after the full quota has been thrown.
    /// </summary>
    private void UpdateThrow()
    {
        if (this.state != State.Idle)
        {
            return;
        }

        if (this.minionsSpawnedSoFar < this.maxMinionsToSpawn)
        {
            for (int i = 0; i < this.minions.Length; ++i)
            {
                if (this.minions[i] == null)
                {
                    // Counted when the throw starts, before the minion exists.
                    ++this.minionsSpawnedSoFar;
                    this.isThrowingMinion = true;
                    this.throwTargetLane = i;
                    this.animator.SetTrigger("Attack");
                    this.state = State.Throw;
                    return;
                }
            }
            return;
        }

        this.timeUntilNextCoin -= Track.deltaTime;
        if (this.timeUntilNextCoin <= 0f)
        {
            this.isThrowingMinion = false;
            this.throwTargetLane = MathUtil.RandomNoRepeat(3, -1);
            this.animator.SetTrigger("Attack");
            this.state = State.Throw;
            this.timeUntilNextCoin = Random.Range(this.minTimeBetweenCoinThrow, this.maxTimeBetweenCoinThrow);
        }
    }

    /// <summary>
    /// Runs at the release point of the throw; throwTargetLane and isThrowingMinion were set in
    /// UpdateThrow. Adding the player's x moves the launch point into the same track space as the
    /// target, which uses the lane offsets directly.
    /// </summary>
    public void OnThrowAnimationEvent()
    {
        BossThrowHelper throwHelper = new BossThrowHelper();
        this.throwHelpers.Add(throwHelper);

        throwHelper.launchPosition = this.throwLaunchNode.transform.position;
        throwHelper.launchPosition.x += this.player.movement.position.x;

        Vector3 target = new Vector3(this.laneOffsets[this.throwTargetLane], 0f, this.throwOffsetFromPlayer);
        
        AudioController.Play("Penguin_Throw");

        float flightTime = 0f;
        // Fills the launch direction and speed that UpdateThrowHelpers replays each frame.
        BossHelpers.InitialiseParabola(
            throwHelper.launchPosition,
            target,
            ref throwHelper.launchDirectionXZ, ref throwHelper.launchSpeed, ref flightTime,
            this.throwAngleDegrees, this.throwGravity
            );

        if (this.isThrowingMinion)
        {
            throwHelper.trackObject = TrackObjectPool.Get(this.minionPrefab);
            throwHelper.minionInstance = throwHelper.trackObject.GetComponent<BossPenguinMinion>();
            throwHelper.minionInstance.Initialise(this, this.throwTargetLane, this.difficultyLevel);
            // The slot is taken now so UpdateThrow and UpdateLaneChange treat the lane as occupied
            // while the minion flies.
            this.minions[this.throwTargetLane] = throwHelper.minionInstance;
        }
        else
        {
            throwHelper.trackObject = TrackObjectPool.Get(this.coinPrefab);
        }

        // Detached so it moves freely until it lands and is re-parented to a chunk.
        throwHelper.trackObject.transform.SetParent(null, false);
        throwHelper.trackObject.gameObject.SetActive(true);
        throwHelper.transform = throwHelper.trackObject.transform;
        throwHelper.transform.position = throwHelper.launchPosition;
    }

    public void OnThrowAnimationComplete()
    {
        this.state = State.Idle;
    }

    /// <summary>
    /// Each helper's clock runs throwSpeedMultiplier times faster than track time, so the arc plays
    /// at double speed with the default 2. The parabola is evaluated in track space, then shifted
    /// by the player's x for display.
    /// </summary>
    private void UpdateThrowHelpers()
    {
        for (int i = 0; i < this.throwHelpers.Count; ++i)
        {
            BossThrowHelper throwHelper = this.throwHelpers[i];
            
            throwHelper.elapsedTime += this.throwSpeedMultiplier * Track.deltaTime;
            Vector3 trackSpacePosition = BossHelpers.SolveParabola(
                throwHelper.launchPosition,
                throwHelper.launchDirectionXZ,
                throwHelper.launchSpeed,
                this.throwAngleDegrees, this.throwGravity,
                throwHelper.elapsedTime);

            if (trackSpacePosition.y <= 0f)
            {
                trackSpacePosition.x -= this.player.movement.position.x;
                trackSpacePosition.y = 0f;

                // Landing distance is the player's kit distance plus the offset's magnitude, e.g.
                // kitDistance 95 with offset -8 on a 100-long kit gives 103, so the object goes to
                // the next kit.
                float finalKitDistance = this.player.kitDistance + Mathf.Abs(this.throwOffsetFromPlayer);
                TrackKit landingKit = this.player.currentKit;
                if (finalKitDistance >= this.player.currentKit.length)
                {
                    landingKit = this.player.currentKit.nextKit;
                }

                landingKit.chunk.trackObjects.Add(throwHelper.trackObject);
                throwHelper.trackObject.OnInitialised(landingKit.chunk);
                throwHelper.trackObject.transform.SetParent(landingKit.chunk.transform, true);
                throwHelper.transform.position = trackSpacePosition;

                // Only minions need a landing notice, which moves them from Thrown to Idle.
                if (throwHelper.minionInstance != null)
                {
                    throwHelper.minionInstance.OnThrowComplete();
                }

                this.throwHelpersToRemove.Add(throwHelper);
            }
            else
            {
                trackSpacePosition.x -= this.player.movement.position.x;
                throwHelper.transform.position = trackSpacePosition;
            }
        }

        for (int i = 0; i < this.throwHelpersToRemove.Count; ++i)
        {
            this.throwHelpers.Remove(this.throwHelpersToRemove[i]);
        }
        this.throwHelpersToRemove.Clear();
    }

    /// <summary>
    /// Track speed while the player is alive, else 0, so a defeated boss stops drifting once the
    /// player dies.
    /// </summary>
    private float CurrentTrackSpeed()
    {
        return this.player.alive ? this.track.CurrentDifficultySpeed() : 0f;
    }

    /// <summary>
    /// Runs every live frame but orders an attack only when none is in progress. Idle minions are
    /// packed into idleMinions, so its indices are not lane numbers.
    /// </summary>
    public void StartMinionAttack()
    {
        if (this.minionsAttackCount > 0)
        {
            return;
        }

        BossPenguinMinion[] idleMinions = new BossPenguinMinion[3];
        int idleCount = 0;
        for (int i = 0; i < this.minions.Length; ++i)
        {
            if (this.minions[i] != null && this.minions[i].IsIdle())
            {
                idleMinions[idleCount] = this.minions[i];
                ++idleCount;
            }
        }

        // rand is uniform in 0..1, so with chanceForDualMinionAttack 0.1 about one order in ten
        // sends two minions when at least two are idle.
        float rand = Random.Range(0f, 100f) / 100f;
        if (idleCount > 1 && rand < this.chanceForDualMinionAttack)
        {
            if (idleCount > 2)
            {                
                // All three idle: the chosen index sits out and the other two attack.
                this.lastAttackChoice = MathUtil.RandomNoRepeat(3, -1);
                for (int i = 0; i < 3; ++i)
                {
                    if (i != this.lastAttackChoice)
                    {
                        idleMinions[i].StartAttack(true);
                    }
                }
            }
            else
            {
                for (int i = 0; i < 2; ++i)
                {
                    idleMinions[i].StartAttack(true);
                }
            }
            // The counter matches the attacks ordered; each boss-ordered minion calls
            // MinionAttackFinished once, when its retreat ends or when it is killed mid-attack.
            this.minionsAttackCount = 2;
        }
        else if (idleCount > 0)
        {
            this.lastAttackChoice = MathUtil.RandomNoRepeat(idleCount, this.lastAttackChoice);
            idleMinions[this.lastAttackChoice].StartAttack(true);
            this.minionsAttackCount = 1;
        }
    }

    public void MinionAttackFinished()
    {
        --this.minionsAttackCount;
    }

    public int CurrentMinionCount()
    {
        int minionsCount = 0;
        for (int i = 0; i < this.minions.Length; ++i)
        {
            if (this.minions[i] != null)
            {
                ++minionsCount;
            }
        }
        return minionsCount;
    }

    /// <summary>
    /// Hides the boss by pausing it and parking it at 100000 on every axis, restoring the cached
    /// position when turned off; objects in flight are hidden and shown along with it.
    /// </summary>
    public void ToggleDJMode(bool djModeOn)
    {
        this.OnPause(djModeOn);
        if (djModeOn)
        {
            this.cachedPosition = this.transform.position;
            this.transform.position = Vector3.one * 100000f;
        }
        else
        {
            this.transform.position = this.cachedPosition;
        }

        foreach (BossThrowHelper helper in throwHelpers)
        {
            helper.trackObject.gameObject.SetActive(!djModeOn);
        }
    }

    /// <summary>
    /// Update returns early while paused, and the same flag is applied to the whole object through
    /// UnityUtil.PauseObject.
    /// </summary>
    public void OnPause(bool pause)
    {
        this.isPaused = pause;
        UnityUtil.PauseObject(this.gameObject, pause);
    }

    /// <summary>
    /// 2 is hard, 1 medium and any other value easy; difficultyLevel is also passed to every minion
    /// and picks the gizmo colour.
    /// </summary>
    private void SetBossDifficulty(int difficulty)
    {
        switch (difficulty)
        {
            case 2:
                this.chanceForDualMinionAttack = this.chanceForDualMinionAttackHard;
                this.maxMinionsToSpawn = this.maxMinionsToSpawnHard;
                break;
            case 1:
                this.chanceForDualMinionAttack = this.chanceForDualMinionAttackMedium;
                this.maxMinionsToSpawn = this.maxMinionsToSpawnMedium;
                break;
            default:
                this.chanceForDualMinionAttack = this.chanceForDualMinionAttackEasy;
                this.maxMinionsToSpawn = this.maxMinionsToSpawnEasy;
                break;
        }

        this.difficultyLevel = difficulty;
    }

    public void OnDrawGizmos()
    {
        // Red for easy, green for medium, blue for hard.
        Gizmos.color = this.difficultyLevel == 0 ? Color.red : (this.difficultyLevel == 1 ? Color.green : Color.blue);
        Gizmos.DrawWireSphere(this.transform.position, 2f);
    }
}
