/*
 * Drives a three-lane boss through a timed state machine: she fires volleys of projectiles,
 * changes lanes and lowers her shield to taunt. OnCreation must run first, since it caches the
 * player and track, builds the lane offsets, sets the difficulty and enters Intro. Update then
 * advances the state on each unpaused frame. Animation events, forwarded by
 * BossHarleyAnimationResponder, call OnAnimationComplete and FireWeapon. After a set number of
 * attacks she taunts with the shield down. A projectile hit costs health and leads back into lane
 * changing, and at zero health she dies, drifts with the track and reports her removal to the
 * runner.
 */
using UnityEngine;

public class BossHarley : MonoBehaviour, BossInterface
{
    public Player player { get; private set; }
    public Track track { get; private set; }

    // -----------------------------------------------------------

    private enum State
    {
        Intro,
        Attacking,
        ChangeLane,
        Taunting,
        WaitForHit,
        Hit,
        Dead
    }

    /// <summary>
    /// Changed through SetState, which also resets stateTimer and fires the matching animator
    /// trigger; StartLaneChange also assigns it.
    /// </summary>
    private State state;
    /// <summary>
    /// Seconds since the last state change, advanced by Track.deltaTime and compared against
    /// animationLength, laneChangeTime and despawnTimer.
    /// </summary>
    private float stateTimer;

    // -----------------------------------------------------------

    [Header("Animation")]
    public Animator animator;
    public GameObject shield;
    public GameObject meshNode;

    /// <summary>
    /// Set on entering Taunting and cleared by OnBecomeProjectileTarget, which also moves her to
    /// WaitForHit.
    /// </summary>
    private bool canLeaveTauntState;
    public float despawnTimer = 2f;

    // -----------------------------------------------------------

    [Header("Behaviour")]
    public float readyAttackDuration = 1f;
    public float laneChangeTime = 1f;

    /// <summary>
    /// Divisor in CurrentHealthPercentage, so it must be above zero.
    /// </summary>
    public int maxHealth = 3;

    private float timeUntilNextAttack;
    private float timeUntilNextLaneChange;
    private float readyAttackTimerRemaining;
    private float totalTimeAlive = 0f;

    private bool isChangingLanes = false;
    private bool isPaused;

    private int healthRemaining;

    // -----------------------------------------------------------

    [Header("Positioning")]
    public float distanceFromPlayer;

    /// <summary>
    /// Track-space x of the boss, interpolated between laneOffsets during a lane change; the
    /// player's x is subtracted from it when she is placed.
    /// </summary>
    private float lanePosition;

    /// <summary>
    /// Index into laneOffsets; 1 is the centre lane with offset 0, matching the initial
    /// lanePosition of 0.
    /// </summary>
    private int currentLaneIndex = 1;
    private int targetLaneIndex;

    private float[] laneOffsets; // Store the lane offsets for easy transition math

    private Vector3 cachedPosition;

    // -----------------------------------------------------------

    [Header("Attack")]
    public GameObject projectilePrefab;
    public GameObject projectileLaunchLocator;

    /// <summary>
    /// Each string gives up to three characters, one per lane index; FireWeapon reads them.
    /// </summary>
    public System.Collections.Generic.List<string> projectilePatterns;
    /// <summary>
    /// -1 until the first volley; it is passed back to RandomNoRepeat on each later volley.
    /// </summary>
    private int lastAttackPattern = -1;

    public int consecutiveAttacksEasy = 2;
    public int consecutiveAttacksMedium = 4;
    public int consecutiveAttacksHard = 6;
    /// <summary>
    /// Attacks before a taunt, taken from the difficulty tier.
    /// </summary>
    private int consecutiveAttacks;

    private int attackCounter;

    public float projectileSpeedEasy = 2f;
    public float projectileSpeedMedium = 3f;
    public float projectileSpeedHard = 4f;
    private float projectileSpeed;

    /// <summary>
    /// Live shots of this boss: each one removes itself through OnProjectileDestroyed when it flies
    /// past, and DestroyProjectiles destroys the rest.
    /// </summary>
    private System.Collections.Generic.List<BossHarleyProjectile> currentProjectiles = new System.Collections.Generic.List<BossHarleyProjectile>();

    // -----------------------------------------------------------

    [Header("Damage PFX")]
    public GameObject damagePFXPrefab;
    public GameObject damagePFXParentNode;
    private GameObject damagePFXInstance;

    /// <summary>
    /// Set on entering Attacking and Taunting; Update times those states against it.
    /// </summary>
    private float animationLength;
    private int currentDifficulty;

    // -----------------------------------------------------------

    public void OnCreation(GameEndlessRunner runner, int difficulty) {
        player = runner.player;
        track = runner.track;

        // Index 0 is +laneWidth and index 2 is -laneWidth; BossHarleyProjectile maps lane indices
        // the other way round.
        laneOffsets = new float[] { track.laneWidth, 0f, -track.laneWidth };

        healthRemaining = maxHealth;

        // Pooled damage effect, handed back to the pool in OnDestruction.
        damagePFXInstance = PFXPool.Get(damagePFXPrefab, damagePFXParentNode);

        attackCounter = 0;

        SetBossDifficulty(difficulty);
        SetState(State.Intro);
        // Places her once here, so she appears in position before her first Update.
        UpdatePositionAlive();
    }

    public void OnDestruction() {
        DestroyProjectiles();
        PFXPool.Return(damagePFXPrefab, damagePFXInstance);
    }

    /// <summary>
    /// Tier 0, 1 or 2 selects the easy, medium or hard settings. Any other value leaves
    /// consecutiveAttacks and projectileSpeed as they were (zero on a new component), but the tier
    /// is still stored for the gizmo colour.
    /// </summary>
    private void SetBossDifficulty(int difficulty) {
        switch (difficulty) {
            case 0:
                consecutiveAttacks = consecutiveAttacksEasy;
                projectileSpeed = projectileSpeedEasy;
                break;
            case 1:
                consecutiveAttacks = consecutiveAttacksMedium;
                projectileSpeed = projectileSpeedMedium;
                break;
            case 2:
                consecutiveAttacks = consecutiveAttacksHard;
                projectileSpeed = projectileSpeedHard;
                break;
        }
        currentDifficulty = difficulty;
    }

    public float CurrentHealthPercentage() {
        // Cast to float so the division is not integer division: 2 of 3 gives 0.667 rather than 0.
        return (float)healthRemaining / maxHealth;
    }

    public Transform GetProjectileTargetTransform() {
        return meshNode.transform;
    }

    // -----------------------------------------------------------

    private void Update() {
        // While paused, no timer advances and the boss is not moved.
        if(isPaused) {
            return;
        }
        stateTimer += Track.deltaTime;

        if(IsAlive()) {
            switch(state) {
                // The Attack animation's end event can end this state sooner; this timeout, 3.5 s
                // with animationLength 2.5, is the fallback.
                case State.Attacking:
                    if(stateTimer > animationLength + 1f) { // +1s because touching too early makes boss jump lanes without shield. Better this than extending animation (and boss duration)
                        OnAnimationComplete();
                    }
                    break;
                case State.ChangeLane:
                    // UpdateLaneChange returns false on the frame the move finishes, and only then
                    // is the next state chosen.
                    if(!UpdateLaneChange()) {
                        // attackCounter rises on each entry to Attacking, so with
                        // consecutiveAttacks 2 she taunts after the lane change that follows her
                        // second volley.
                        if(attackCounter >= consecutiveAttacks) {
                            SetState(State.Taunting);
                            attackCounter = 0;
                        }
                        else {
                            SetState(State.Attacking);
                        }
                    }
                    break;
                case State.Taunting:
                    // Once the 4.125 s taunt has run, the shield comes back and the cycle restarts
                    // with a lane change.
                    if(stateTimer >= animationLength && canLeaveTauntState) {
                        shield.SetActive(true);
                        AudioController.Play("Ivy_Shield");
                        AudioController.Play("Ivy_Shield_On");

                        SetState(State.ChangeLane);
                        attackCounter = 0;
                    }
                    break;
            }
            // Only the living boss is placed from lanePosition; the dead one drifts instead.
            UpdatePositionAlive();
        }
        else {
            UpdatePositionDead();
        }
    }

    private void UpdatePositionAlive() {
        totalTimeAlive += Track.deltaTime;

        // Placing her relative to the player: with lanePosition 2 and the player at x 2, she sits
        // at x 0.
        float xPosition = lanePosition - player.movement.position.x;
        transform.position = new Vector3(xPosition, 0f, distanceFromPlayer);
        transform.rotation = Quaternion.AngleAxis(180f, Vector3.up); // Harley always looking at the player
    }

    private void UpdatePositionDead() {
        Vector3 newPosition = transform.position;

        newPosition.x = lanePosition - player.movement.position.x;
        // Advancing z by the track speed carries her body along with the track; the speed is 0
        // once the player is dead, so she stops.
        newPosition.z += CurrentTrackSpeed() * Track.deltaTime;

        transform.position = newPosition;
        transform.rotation = Quaternion.AngleAxis(180f, Vector3.up); // Harley always looking at the player

        // stateTimer was reset on entering Dead, so this fires despawnTimer seconds after the
        // killing hit.
        if(stateTimer >= despawnTimer) {
            player.endlessRunner.OnBossDestroyed(true);
        }
    }

    /// <summary>
    /// Called by animation events through BossHarleyAnimationResponder and by the Attacking timeout
    /// in Update; in other states it does nothing.
    /// </summary>
    public void OnAnimationComplete() {
        switch(state) {
            case State.Intro:
                SetState(State.Attacking);
                break;
            case State.Attacking:
                SetState(State.ChangeLane);
                break;
            // After the hit animation, the shield is raised and the counter cleared, so a full run
            // of attacks comes before the next taunt.
            case State.Hit:
                shield.SetActive(true);
                AudioController.Play("Ivy_Shield");
                AudioController.Play("Ivy_Shield_On");

                SetState(State.ChangeLane);
                attackCounter = 0;
                break;
        }
    }

    public void OnLaneChangeAnimationComplete() {
    }

    public bool IsAlive() {
        return (state != State.Dead);
    }

    private float CurrentTrackSpeed() {
        return player.alive ? track.CurrentDifficultySpeed() : 0;
    }

    /// <summary>
    /// Pauses the boss and parks her far from the track, then restores the saved position when DJ
    /// mode ends.
    /// </summary>
    public void ToggleDJMode(bool djModeOn) {
        OnPause(djModeOn);
        if(djModeOn) {
            cachedPosition = transform.position;
            transform.position = Vector3.one * 100000f;
        }
        else {
            transform.position = cachedPosition;
        }

        AudioController.Stop("Ivy_Shield");
    }

    public void OnPause(bool pause) {
        isPaused = pause;
        UnityUtil.PauseObject(this.gameObject, pause);
    }

    /// <summary>
    /// The lane is ignored; the boss can be attacked while her shield is down, until she is beaten.
    /// </summary>
    public bool CanBeAttacked(int playerLane) {
        return !shield.activeInHierarchy && state != State.Dead;
    }

    /// <summary>
    /// WaitForHit has no Update case, so the state machine holds until OnHitByProjectile picks Hit
    /// or Dead.
    /// </summary>
    public void OnBecomeProjectileTarget() {
        canLeaveTauntState = false;
        SetState(State.WaitForHit);
    }

    public void OnHitByProjectile(Projectile projectile) {
        // Hits after death are ignored, so OnBossDefeated is reported once.
        if(state == State.Dead) {
            return;
        }
        AudioController.Play("OnTrack_Explo");
        AudioController.Play("Ivy_Pain");

        HUD.BossReceivedDamage();
        PFXPool.Play(damagePFXInstance);

        // With maxHealth 3 and damage 1, the third hit takes her to 0 and she dies; a total below
        // zero counts the same.
        healthRemaining -= projectile.projectileDamage;

        if(healthRemaining <= 0) {
            // The runner learns of the defeat before the Dead state starts her despawn timer.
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
        // Every timed state measures from this reset.
        stateTimer = 0f;

        switch(newState) {
            case State.Attacking:
                animator.SetTrigger("Attack");
                // ANIM EVENT triggers the firing of a projectile
                animationLength = 2.5f; // length of animation
                attackCounter += 1;
                break;
            case State.Dead:
                animator.SetTrigger("Defeated");
                break;
            case State.Intro:
                animator.SetTrigger("Intro");
                break;
            case State.Hit:
                animator.SetTrigger("Hit");
                break;
            case State.ChangeLane:
                // StartLaneChange picks the target lane and sets the swipe trigger.
                StartLaneChange();
                break;
            case State.Taunting:
                animator.SetTrigger("Taunt");

                AudioController.Play("Harley_Laugh");

                // Lowering the shield makes CanBeAttacked return true for as long as the taunt
                // lasts.
                shield.SetActive(false);
                AudioController.Stop("Ivy_Shield");
                AudioController.Play("Ivy_Shield_Stop");

                animationLength = 4.125f; // length of animation
                canLeaveTauntState = true; // enable boss shield->vulnerable weakness return state
                break;
        }
    }

    /// <summary>
    /// Called from the Attack animation event; launches one shot for each character other than '0'
    /// in a randomly picked pattern.
    /// </summary>
    public void FireWeapon() {
        // RandomNoRepeat receives the pattern count and the last index, and its result is kept as
        // the new last index.
        lastAttackPattern = MathUtil.RandomNoRepeat(projectilePatterns.Count, lastAttackPattern);
        string pattern = projectilePatterns[lastAttackPattern];

        AudioController.Play("Harley_Attack");
        AudioController.Play("Harley_Rocket");

        // Only the first three characters count, one per lane index, so a shorter string fires
        // fewer shots.
        for(int i = 0; i < 3 && i < pattern.Length; i++) {
            if(pattern[i] == '0') {
                continue;
            }
            // '1' aims low, '2' aims mid and any other character aims high. For the pattern "102",
            // lane 0 gets a low shot, lane 1 none and lane 2 a mid shot.
            int height = (pattern[i] == '1') ? 0 : ((pattern[i] == '2') ? 1 : 2);

            GameObject projectileGo = Instantiate(projectilePrefab);
            BossHarleyProjectile projectile = projectileGo.GetComponent<BossHarleyProjectile>();
            projectile.Initialise(this, i, height, projectileSpeed);
            
            currentProjectiles.Add(projectile);
        }
    }

    /// <summary>
    /// Destroys every shot still tracked and empties the list.
    /// </summary>
    public void DestroyProjectiles() {
        foreach(BossHarleyProjectile projectile in currentProjectiles) {
            Destroy(projectile.gameObject);
        }
        currentProjectiles.Clear();
    }

    public void OnProjectileDestroyed(BossHarleyProjectile projectile) {
        currentProjectiles.Remove(projectile);
    }

    // -----------------------------------------------------------

    private void StartLaneChange() {
        // Picks the other two lanes, stepping round all three: from lane 1, right is 2 and left is
        // 0; from lane 0, right is 1 and left is 2.
        int rightLane = (currentLaneIndex == 0) ? 1 : ((currentLaneIndex == 1) ? 2 : 0);
        int leftLane = (currentLaneIndex == 0) ? 2 : ((currentLaneIndex == 1) ? 0 : 1);

        // Each neighbour has an even chance, so she never stays in her own lane.
        targetLaneIndex = (Random.value < 0.5f) ? rightLane : leftLane;

        stateTimer = 0f;
        state = State.ChangeLane;
        // The trigger follows index order, not the branch taken: moving from lane 2 to its "right"
        // lane 0 plays SwipeLeft.
        animator.SetTrigger((currentLaneIndex < targetLaneIndex) ? "SwipeRight" : "SwipeLeft");
    }

    private bool UpdateLaneChange() {
        // The clamp holds the fraction at 1 on the finishing frame, so she lands exactly on the
        // target offset. With laneChangeTime 1 and laneWidth 2, moving from lane 1 to lane 0 gives
        // lanePosition 0.5 at 0.25 s.
        float percentage = Mathf.Clamp01(stateTimer / laneChangeTime);

        lanePosition = Mathf.Lerp(laneOffsets[currentLaneIndex], laneOffsets[targetLaneIndex], percentage);

        // currentLaneIndex changes only when the move is done, so both ends of the lerp stay fixed
        // during it.
        if(stateTimer >= laneChangeTime) {
            currentLaneIndex = targetLaneIndex;
            return false;
        }

        return true;
    }

    // -----------------------------------------------------------

    public void OnDrawGizmos() {
        // Tier 0 is red, 1 is green and any other tier is blue.
        Gizmos.color = (currentDifficulty == 0 ? Color.red : (currentDifficulty == 1 ? Color.green : Color.blue));
        Gizmos.DrawWireSphere(transform.position, 2f);
    }

    // -----------------------------------------------------------
}
