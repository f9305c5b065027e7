using System.Collections.Generic;
using UnityEngine;
using static SceneNodes;

/// <summary>
/// The boss prefabs, registered as "Bosses/<prefab>" as the boss table names them, each with its
/// animator (and the responder its clips' events call), shield, damage effect node and what it
/// throws: Harley's projectiles, Ivy's seeds and the obstacles they grow into, the Joker's bombs
/// and balloons, the Penguin's minions and coins. Made inside EngineHost.Assets().
/// </summary>
public static class BossPrefabs
{
    private static GameObject hitEffect;
    private static GameObject damageEffect;
    private static GameObject explosionEffect;

    //-----------------------------------------------------------------------------------

    public static void Register()
    {
        hitEffect = Effect("PFX_Boss_Hit");
        damageEffect = Effect("PFX_Boss_Damage");
        explosionEffect = Effect("PFX_Boss_Explosion");

        RegisterHarley();
        RegisterIvy();
        RegisterJoker();
        RegisterPenguin();
    }

    //-----------------------------------------------------------------------------------
    // Helpers

    private static GameObject Effect(string name)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<ParticleSystem>();
        Resources.Register("PFX/" + name, go);
        return go;
    }

    /// <summary>
    /// A boss root: its model with the Animator (the caller adds the animation events' responder),
    /// its shield (up at the start) and the node its damage effect plays on.
    /// </summary>
    private static GameObject BossRoot(string name, out Animator animator, out GameObject shield, out GameObject damageNode)
    {
        GameObject go = new GameObject(name);
        GameObject model = Node("Model", go.transform, Vector3.zero);
        animator = model.AddComponent<Animator>();
        shield = Node("Shield", go.transform, Vector3.zero);
        damageNode = Node("DamagePFX", go.transform, new Vector3(0.0f, 2.0f, 0.0f));
        return go;
    }

    private static void Boss(GameObject go)
    {
        Resources.Register("Bosses/" + go.name, go);
    }

    /// <summary>
    /// A solid track object a boss puts on the track; batarangs destroy it when health is above 0.
    /// </summary>
    private static OnTrackPlatform Obstacle(GameObject go, OnTrackPlatform.InteractionTypes types, int health)
    {
        OnTrackPlatform platform = go.AddComponent<OnTrackPlatform>();
        platform.interactionTypes = types;
        platform.health = health;
        platform.artContainer = Node("Art", go.transform, Vector3.zero);
        platform.damagePFXPrefab = damageEffect;
        platform.destructionPFXPrefab = explosionEffect;
        return platform;
    }

    //-----------------------------------------------------------------------------------
    // Harley Quinn: projectile volleys from in front, shield down while she taunts

    private static void RegisterHarley()
    {
        GameObject projectileObject = new GameObject("Harley_Projectile");
        BossHarleyProjectile projectile = projectileObject.AddComponent<BossHarleyProjectile>();
        projectile.meshNode = Node("Mesh", projectileObject.transform, Vector3.zero);
        projectile.pfxPrefab = Effect("PFX_Harley_Explosion");
        // Measured from the player's feet: low to be jumped, mid to be jumped or slid under, high
        // to be slid under.
        projectile.heightOffsetLow = 0.5f;
        projectile.heightOffsetMid = 1.2f;
        projectile.heightOffsetHigh = 1.8f;
        projectile.hitRadius = 2.0f;

        Animator animator;
        GameObject shield, damageNode;
        GameObject go = BossRoot("BossHarley", out animator, out shield, out damageNode);
        BossHarley harley = go.AddComponent<BossHarley>();
        harley.animator = animator;
        animator.gameObject.AddComponent<BossHarleyAnimationResponder>().harley = harley;
        harley.shield = shield;
        harley.meshNode = Node("Mesh", animator.transform, new Vector3(0.0f, 1.5f, 0.0f));
        harley.distanceFromPlayer = -15.0f;

        harley.projectilePrefab = projectileObject;
        harley.projectileLaunchLocator = Node("ProjectileLaunch", go.transform, new Vector3(0.0f, 2.0f, 0.0f));
        // A character a lane: 0 none, 1 low, 2 mid, 3 high.
        harley.projectilePatterns = new List<string> { "100", "020", "003", "102", "310", "021" };
        harley.projectileSpeedEasy = 8.0f;
        harley.projectileSpeedMedium = 10.0f;
        harley.projectileSpeedHard = 12.0f;

        harley.damagePFXPrefab = hitEffect;
        harley.damagePFXParentNode = damageNode;
        Boss(go);
    }

    //-----------------------------------------------------------------------------------
    // Poison Ivy: a seed a volley, landing as an obstacle to jump (vines, which batarangs break)
    // or to slide under (an arch)

    private static void RegisterIvy()
    {
        GameObject vines = Obstacle(new GameObject("Ivy_Vines"), OnTrackPlatform.InteractionTypes.CanJump, 1).gameObject;
        GameObject arch = Obstacle(new GameObject("Ivy_Arch"), OnTrackPlatform.InteractionTypes.CanSlide, 0).gameObject;

        Animator animator;
        GameObject shield, damageNode;
        GameObject go = BossRoot("BossIvy", out animator, out shield, out damageNode);
        BossIvy ivy = go.AddComponent<BossIvy>();
        ivy.animator = animator;
        animator.gameObject.AddComponent<BossIvyAnimationResponder>().ivy = ivy;
        ivy.shield = shield;
        ivy.meshNode = Node("Mesh", animator.transform, new Vector3(0.0f, 1.5f, 0.0f));

        ivy.seedPrefab = new GameObject("Ivy_Seed");
        ivy.seedLaunchLocator = Node("SeedLaunch", go.transform, new Vector3(0.0f, 2.0f, 0.0f));
        ivy.bombTargetPrefab = new GameObject("Ivy_Target");
        ivy.obstaclePatterns = new List<IvyAttackPattern>
        {
            IvyPattern(vines, 0, 8.0f),
            IvyPattern(arch, 1, 8.0f),
            IvyPattern(vines, 2, 8.0f),
            IvyPattern(arch, 0, 6.0f),
            IvyPattern(vines, 1, 6.0f),
            IvyPattern(arch, 2, 6.0f),
        };

        ivy.damagePFXPrefab = hitEffect;
        ivy.damagePFXParentNode = damageNode;
        Boss(go);
    }

    private static IvyAttackPattern IvyPattern(GameObject obstacle, int laneIndex, float distance)
    {
        IvyAttackPattern.Location location = new IvyAttackPattern.Location();
        location.obstacle = obstacle;
        location.laneIndex = laneIndex;
        location.distance = distance;

        IvyAttackPattern pattern = new IvyAttackPattern();
        pattern.locations = new List<IvyAttackPattern.Location> { location };
        return pattern;
    }

    //-----------------------------------------------------------------------------------
    // The Joker: bombs onto marked lanes; six balloons, two popped a hit

    private static void RegisterJoker()
    {
        Animator animator;
        GameObject shield, damageNode;
        GameObject go = BossRoot("BossJoker", out animator, out shield, out damageNode);
        BossJoker joker = go.AddComponent<BossJoker>();
        joker.animator = animator;
        animator.gameObject.AddComponent<BossJokerAnimationResponder>().joker = joker;
        joker.shieldNode = shield;
        joker.despawnTimer = 2.0f;

        GameObject pop = Effect("PFX_Balloon_Pop");
        joker.balloons = new List<BalloonData>();
        for (int i = 0; i < 6; ++i)
        {
            BalloonData balloon = new BalloonData();
            balloon.meshNode = Node("Balloon" + i, animator.transform, new Vector3(i * 0.4f - 1.0f, 4.0f, 0.0f));
            balloon.pfxPrefab = pop;
            balloon.pfxParentNode = balloon.meshNode;
            joker.balloons.Add(balloon);
        }

        joker.bombPrefab = new GameObject("Joker_Bomb");
        joker.bombExplosionPrefab = Effect("PFX_Joker_Bomb");
        joker.bombTargetPrefab = new GameObject("Joker_Target");
        joker.bombLaunchPositionLeft = Node("BombLaunchLeft", go.transform, new Vector3(1.0f, 1.0f, 0.0f));
        joker.bombLaunchPositionRight = Node("BombLaunchRight", go.transform, new Vector3(-1.0f, 1.0f, 0.0f));
        // The attack clip throws a bomb into each lane (ThrowBomb1 to 3), so every pattern marks
        // all three; at different distances they pass the player one after another.
        joker.bombPatterns = new List<BombPattern>
        {
            BombPatternOf(new[] { 0, 1, 2 }, new[] { 4.0f, 9.0f, 14.0f }),
            BombPatternOf(new[] { 2, 1, 0 }, new[] { 4.0f, 9.0f, 14.0f }),
            BombPatternOf(new[] { 1, 0, 2 }, new[] { 4.0f, 12.0f, 12.0f }),
        };

        joker.damagePFXPrefab = hitEffect;
        joker.damagePFXParentNode = damageNode;
        Boss(go);
    }

    private static BombPattern BombPatternOf(int[] lanes, float[] distances)
    {
        BombPattern pattern = new BombPattern();
        pattern.locations = new List<BombPattern.Location>();
        for (int i = 0; i < lanes.Length; ++i)
        {
            BombPattern.Location location = new BombPattern.Location();
            location.laneIndex = lanes[i];
            location.distance = distances[i];
            pattern.locations.Add(location);
        }
        return pattern;
    }

    //-----------------------------------------------------------------------------------
    // The Penguin: minions thrown into free lanes, then coins; his shield drops once his
    // minions are beaten

    private static void RegisterPenguin()
    {
        GameObject minionObject = new GameObject("Penguin_Minion");
        BossPenguinMinion minion = minionObject.AddComponent<BossPenguinMinion>();
        minion.health = 1;
        minion.artContainer = Node("Art", minionObject.transform, Vector3.zero);
        minion.animator = minion.artContainer.AddComponent<Animator>();
        minion.damagePFXPrefab = damageEffect;
        minion.destructionPFXPrefab = explosionEffect;

        GameObject coinObject = new GameObject("Penguin_Coin");
        OnTrackPickup coin = coinObject.AddComponent<OnTrackPickup>();
        coin.pickupType = OnTrackPickup.PickupType.Stud;
        coin.amount = 5;

        Animator animator;
        GameObject shield, damageNode;
        GameObject go = BossRoot("BossPenguin", out animator, out shield, out damageNode);
        BossPenguin penguin = go.AddComponent<BossPenguin>();
        penguin.animator = animator;
        animator.gameObject.AddComponent<BossPenguinAnimationResponder>().penguin = penguin;
        penguin.shield = shield;
        // In front of the player, as the other bosses; the minions land between.
        penguin.offsetFromPlayer = -20.0f;
        penguin.throwLaunchNode = Node("ThrowLaunch", go.transform, new Vector3(0.0f, 3.0f, 0.0f));
        penguin.minionPrefab = minionObject;
        penguin.coinPrefab = coinObject;

        penguin.damagePFXPrefab = hitEffect;
        penguin.damagePFXParentNode = damageNode;
        Boss(go);
    }
}
