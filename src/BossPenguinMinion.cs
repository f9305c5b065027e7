/*
 * Drives one boss-thrown minion along its lane at a set track distance beyond the player's own,
 * placed on the track spline. It waits in Thrown until the boss calls OnThrowComplete on landing,
 * then stays Idle until StartAttack sends it through Advance, Attack and Retreat and back to Idle.
 * Each frame it finds which track kit that distance falls in, moves itself between chunks when
 * needed and checks for contact with the player. It takes damage only while retreating and reports
 * its removal to the boss so the lane slot is freed.
 */
using UnityEngine;

public class BossPenguinMinion : OnTrackPlatform
{
    private enum State
    {
        Thrown = 0,
        Idle,
        Advance,
        Attack,
        Retreat,
        Explode
    }

    private BossPenguin boss;
    private State currentState = State.Thrown;
    private float stateTimer = 0f;
    
    [Header("Animation")]
    public Animator animator = null;

    [Header("Behaviour")]
    public float attackTimeEasy = 1f;
    public float attackTimeMedium = 1f;
    public float attackTimeHard = 1f;
    public float advanceTimeEasy = 1f;
    public float advanceTimeMedium = 1f;
    public float advanceTimeHard = 1f;
    public float retreatTimeEasy = 2f;
    public float retreatTimeMedium = 2f;
    public float retreatTimeHard = 2f;
    /// <summary>
    /// Working timings, chosen from the Easy, Medium and Hard values in Initialise.
    /// </summary>
    private float attackTime = 1f;
    private float advanceTime = 1f;
    private float retreatTime = 2f;
    
    [Header("Positioning")]
	public float offsetFromPlayer = -8f;
    /// <summary>
    /// Only attacks ordered by the boss report back through MinionAttackFinished.
    /// </summary>
    private bool wasAttackTriggeredViaBoss = false;
    
    private int currentHealth;
    private int targetLane;

    /// <summary>
    /// Resets a minion taken from the pool: art, state, health and lane flag, then the timings for
    /// the difficulty (2 hard, 1 medium, anything else easy).
    /// </summary>
    public void Initialise(BossPenguin boss, int targetLane, int difficulty)
    {
        this.boss = boss;
        this.targetLane = targetLane;
        this.artContainer.SetActive(true);
        this.SetState(State.Thrown);
        this.currentHealth = this.health;
        this.presentInLane[targetLane] = true;

        switch (difficulty)
        {
            case 2:
                this.attackTime = this.attackTimeHard;
                this.advanceTime = this.advanceTimeHard;
                this.retreatTime = this.retreatTimeHard;
                break;
            case 1:
                this.attackTime = this.attackTimeMedium;
                this.advanceTime = this.advanceTimeMedium;
                this.retreatTime = this.retreatTimeMedium;
                break;
            default:
                this.attackTime = this.attackTimeEasy;
                this.advanceTime = this.advanceTimeEasy;
                this.retreatTime = this.retreatTimeEasy;
                break;
        }
    }

    public override void Update()
    {
        // Nothing moves while Thrown; the boss's flight code places the minion until it lands.
        if (this.currentState == State.Thrown)
        {
            return;
        }

        this.stateTimer += Track.deltaTime;
        float currentOffset = this.offsetFromPlayer;
        // At this offset the minion sits 0.05 from the player's distance, inside the 0.2 contact
        // window checked below.
        float attackOffset = -0.05f;

        switch (this.currentState)
        {
            case State.Advance:
                // Halfway through the default 1 s advance the offset is Lerp(-8, -0.05, 0.5) ≈
                // -4.03.
                currentOffset = Mathf.Lerp(this.offsetFromPlayer, attackOffset, Mathf.Clamp01(this.stateTimer / this.advanceTime));
                if (this.stateTimer >= this.advanceTime)
                {
                    this.SetState(State.Attack);
                }
                break;
            case State.Attack:
                currentOffset = attackOffset;
                if (this.stateTimer >= this.attackTime)
                {
                    this.SetState(State.Retreat);
                }
                break;
            case State.Retreat:
                currentOffset = Mathf.Lerp(attackOffset, this.offsetFromPlayer, Mathf.Clamp01(this.stateTimer / this.retreatTime));
                if (this.stateTimer >= this.retreatTime)
                {
                    this.SetState(State.Idle);
                    if (this.wasAttackTriggeredViaBoss)
                    {
                        // Released on the last frame of the retreat so the boss can order a new
                        // attack.
                        this.boss.MinionAttackFinished();
                    }
                }
                break;
            case State.Explode:
                // An exploded minion is neither moved nor checked for contact.
                return;
        }
        
        // If the distance passes the end of the player's kit it is rebased onto the next kit, e.g.
        // kitDistance 97 plus 8 on a 100-long kit gives 5 on the next kit.
        float totalKitDistance = this.boss.player.kitDistance + Mathf.Abs(currentOffset);
        TrackKit correctKit = this.boss.player.currentKit;
        if (totalKitDistance >= (this.boss.player.currentKit.length))
        {
            totalKitDistance -= (this.boss.player.currentKit.length);
            correctKit = this.boss.player.currentKit.nextKit;
        }

        // Changing kit re-parents the transform and moves the minion between the chunks'
        // trackObjects lists, so each list holds only what sits in that chunk.
        if (correctKit != this.trackKit)
        {
            this.distanceInLane[this.targetLane] = totalKitDistance;
            this.transform.SetParent(correctKit.chunk.transform, false);
            this.trackKit.chunk.trackObjects.Remove(this);
            correctKit.chunk.trackObjects.Add(this);
            this.trackKit = correctKit;
            this.trackChunk = correctKit.chunk;
        }
        else
        {
            this.distanceInLane[this.targetLane] = totalKitDistance;
        }
        
        this.transform.position = this.trackKit.GetSplinePosition(totalKitDistance, SplineParamType.Distance, (TrackLane)this.targetLane);
        // Contact needs the player's lane and a distance within 0.2 of the player's kit distance.
        if (this.targetLane == (int)this.boss.player.lane && Mathf.Abs(this.distanceInLane[this.targetLane] - this.boss.player.kitDistance) < 0.2f)
        {
            this.boss.player.OnCollisionWithOnTrackObject(this, false);
        }
    }

    private void SetState(State newState)
    {
        this.currentState = newState;
        // Every state change restarts the timer that the Update lerps and durations read.
        this.stateTimer = 0f;

        if (newState == State.Advance)
        {
            this.animator.SetTrigger("Attack");
        }
        if (newState == State.Thrown)
        {
            this.animator.SetTrigger("ThrownIn");
        }
        if (newState == State.Explode)
        {
            AudioController.Play("OnTrack_Explo");
            this.artContainer.SetActive(false);
        }

        // Face back towards the player except when retreating
        float angle = newState == State.Retreat ? 0f : 180f;
        this.transform.localRotation = Quaternion.AngleAxis(angle, Vector3.up);
    }

    public bool IsIdle()
    {
        return this.currentState == State.Idle;
    }

    public bool IsAttacking()
    {
        // Retreat counts as attacking, which OnHitByProjectile relies on.
        return this.currentState == State.Advance || this.currentState == State.Attack || this.currentState == State.Retreat;
    }

    public void StartAttack(bool bossTriggered)
    {
        this.SetState(State.Advance);
        this.wasAttackTriggeredViaBoss = bossTriggered;
    }

    public void OnThrowComplete()
    {
        SetState(State.Idle);
    }

    /// <summary>
    /// Hits outside Retreat only play the damage effect and return false. During Retreat damage is
    /// applied; a kill notifies the boss, closes a boss-ordered attack, explodes and returns true,
    /// and non-lethal hits go to the base class.
    /// </summary>
    public override bool OnHitByProjectile(int damage)
    {
        if (this.currentState != State.Retreat)
        {
            if (this.damagePFXInstance == null)
            {
                this.damagePFXInstance = PFXPool.Get(this.damagePFXPrefab, this.gameObject);
            }
            PFXPool.Play(this.damagePFXInstance);

            return false;
        }

        this.currentHealth -= damage;
        if (this.currentHealth <= 0)
        {
            this.boss.OnMinionDestroyed(this);
            // A kill mid-retreat releases the attack counter that the finished retreat would
            // otherwise have released.
            if (this.IsAttacking() && this.wasAttackTriggeredViaBoss)
            {
                this.boss.MinionAttackFinished();
            }
            HUD.BossReceivedDamage();
            SetState(State.Explode);

            if (this.destructionPFXInstance == null)
            {
                this.destructionPFXInstance = PFXPool.Get(this.destructionPFXPrefab, this.gameObject);
            }
            PFXPool.Play(this.destructionPFXInstance);

            return true;
        }
        
        return base.OnHitByProjectile(damage);
    }

    /// <summary>
    /// An exploded minion has already reported to the boss, so only other removals report here,
    /// keeping the boss's kill count at one per minion.
    /// </summary>
    public override void OnDestroyTrackObject()
    {
        base.OnDestroyTrackObject();
        if (this.currentState != State.Explode)
        {
            this.boss.OnMinionDestroyed(this);
        }
    }
}
