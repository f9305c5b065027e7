/*
 * Builds the round's prefabs and registers each one under a path prefix: "PFX/", "Round/",
 * "TrackObjects/", "TrackKits/" or "TrackChunks/<folder>/". Register runs the steps in the order
 * the loads need: effects come before the player and the platforms that load them, track objects
 * before the chunks that place them, and kits before chunks because Chunk copies the chunkKits
 * list that RegisterKits fills. Chunks store placed objects as TrackObjectData entries, while
 * trigger volumes and grapple points become child nodes of the chunk. KitGroupings loads the kit
 * paths, so it only finds them after Register has run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static SceneNodes;

/// <summary>
/// The round's prefab assets: the player, the track with its kits, chunks and track objects, the
/// particle effects and the goal row (BossPrefabs makes the bosses). Made inside
/// EngineHost.Assets() and registered by path.
/// </summary>
public static class RoundPrefabs
{
    /// <summary>
    /// Every kit has this length. The Cruise loop stops below it, so the last stud in a Cruise
    /// chunk is at 38.
    /// </summary>
    public const float KitLength = 40.0f;
    /// <summary>
    /// Used by every kit, by the track and by LaneX, so lane spacing is the same in all of them.
    /// </summary>
    public const float LaneWidth = 3.6f;

    // Kit variants, each mapped per area by the EnvironmentSwapper groupings.
    public static readonly string[] KitNames = { "Kit_Plain", "Kit_Arches" };

    /// <summary>
    /// Each kit variant gets one kit per area, and each grouping lists its mappings in this order.
    /// </summary>
    private static readonly TrackArea[] Areas = { TrackArea.Batcave, TrackArea.Gotham, TrackArea.Rooftops, TrackArea.Arkham };

    /// <summary>
    /// RegisterKits fills this with each variant's Batcave kit, and Chunk copies it. Until
    /// RegisterKits runs it is null, and the List constructor throws ArgumentNullException on null.
    /// </summary>
    private static List<TrackKit> chunkKits;

    //-----------------------------------------------------------------------------------

    public static void Register()
    {
        // RegisterTrack comes last, and nothing registered here loads its path.
        RegisterEffects();
        RegisterGoalDisplay();
        RegisterPlayer();
        RegisterTrackObjects();
        RegisterKits();
        RegisterChunks();
        RegisterTrack();
    }

    //-----------------------------------------------------------------------------------
    // Helpers

    private static GameObject Prefab(string path, GameObject go)
    {
        // Returns the object it registered, so callers can keep setting it up or pass it on.
        Resources.Register(path, go);
        return go;
    }

    private static GameObject Effect(string name)
    {
        // Each effect is a bare object with one ParticleSystem, registered under "PFX/<name>".
        GameObject go = new GameObject(name);
        go.AddComponent<ParticleSystem>();
        return Prefab("PFX/" + name, go);
    }

    private static float LaneX(TrackLane lane)
    {
        // The x position is LaneWidth times (1 minus the lane's value). A value of 0 gives x =
        // 3.6, a value of 1 gives 0, and a value of 2 gives -3.6.
        return LaneWidth * (1 - (int)lane);
    }

    private static GameObject Load(string path)
    {
        return Resources.Load<GameObject>(path);
    }

    //-----------------------------------------------------------------------------------
    // Particle effects and the goal row

    private static void RegisterEffects()
    {
        Effect("PFX_Damage");
        Effect("PFX_Explosion");
        Effect("PFX_Hit");

        GameObject shield = Effect("PFX_Shield");
        // The shield effect gets a child with its own ParticleSystem for the timer.
        Node("PFX_Shield_Timer", shield.transform).AddComponent<ParticleSystem>();
    }

    private static void RegisterGoalDisplay()
    {
        GameObject go = new GameObject("GoalDisplay");
        HUDGoalDisplay display = go.AddComponent<HUDGoalDisplay>();
        // The three texts start empty, and progressBar is a plain transform.
        display.descriptionText = Label("Description", go.transform, "");
        display.rewardText = Label("Reward", go.transform, "");
        display.progressText = Label("Progress", go.transform, "");
        display.progressBar = Node("ProgressBar", go.transform).transform;
        display.completedNode = Node("Completed", go.transform);
        Label("Label", display.completedNode.transform, "Completed");
        // The Completed node gets its label first and is then deactivated, so the completion node
        // starts hidden in the prefab.
        display.completedNode.SetActive(false);
        Prefab("Round/GoalDisplay", go);
    }

    //-----------------------------------------------------------------------------------
    // The player

    private static void RegisterPlayer()
    {
        GameObject batarang = new GameObject("Batarang");
        batarang.AddComponent<Projectile>();
        // The batarang is registered, and the same object is also handed straight to the player
        // below.
        Prefab("Round/Batarang", batarang);

        // The hook and gun are kept as direct references for the grapple component rather than
        // loaded back by path.
        GameObject hook = Prefab("Round/GrappleHook", new GameObject("GrappleHook"));
        GameObject gun = Prefab("Round/GrappleGun", new GameObject("GrappleGun"));

        GameObject go = new GameObject("Player");
        // The weapon locator sits at 0.4 on x and 1.2 on y from the player's origin.
        Node("LOCATOR_Weapon", go.transform, new Vector3(0.4f, 1.2f, 0.0f));

        Player player = go.AddComponent<Player>();
        player.projectilePrefab = batarang;
        go.AddComponent<PlayerMovement>();
        go.AddComponent<PlayerInput>();

        go.AddComponent<PowerUpTutorial>();

        PowerUpVehicle vehicle = go.AddComponent<PowerUpVehicle>();
        // The ramp up eases from 0 to 1 over time 0 to 1, and the ramp down mirrors it from 1 to
        // 0.
        vehicle.speedRampUp = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);
        vehicle.speedRampDown = AnimationCurve.EaseInOut(0.0f, 1.0f, 1.0f, 0.0f);

        PowerUpShield shield = go.AddComponent<PowerUpShield>();
        // Needs "PFX/PFX_Shield", which RegisterEffects has already registered.
        shield.shieldPFXPrefab = Load("PFX/PFX_Shield");

        go.AddComponent<PowerUpInvincibilityFlash>();

        PowerUpGrappleBeam grapple = go.AddComponent<PowerUpGrappleBeam>();
        grapple.projectilePrefab = hook;
        grapple.weaponPrefab = gun;
        // Uses the same 0 to 1 ease, paired with an offsetCurveScale of 1.5.
        grapple.offsetCurve = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);
        grapple.offsetCurveScale = 1.5f;
        grapple.ropeMaterial = new Material();
        grapple.ropeMaterial.name = "Rope";
        grapple.ropeVertexColour = Color.white;

        go.AddComponent<PowerUpAreaTransition>();

        Prefab("Round/Player", go);
    }

    //-----------------------------------------------------------------------------------
    // Track objects (TrackObjects/<name>; the mapping table swaps them per area)

    private static void RegisterTrackObjects()
    {
        // Each pickup has an amount of 1.
        Pickup("Stud", OnTrackPickup.PickupType.Stud);
        Pickup("Pickup_Shield", OnTrackPickup.PickupType.Shield);
        Pickup("Pickup_Invincibility", OnTrackPickup.PickupType.Invincibility);

        // Three suffixes times three obstacles make nine obstacle prefabs, such as
        // "Obstacle_Jump", "Obstacle_Jump_City" and "Obstacle_Jump_Asylum". The chunks here place
        // only the unsuffixed ones.
        foreach (string suffix in new[] { "", "_City", "_Asylum" })
        {
            Platform("Obstacle_Jump" + suffix, OnTrackPlatform.InteractionTypes.CanJump, 0, 0.0f, 0.0f);
            Platform("Obstacle_Slide" + suffix, OnTrackPlatform.InteractionTypes.CanSlide, 0, 0.0f, 0.0f);
            // Destructible obstacles get a health of 1, while jump and slide obstacles get 0.
            Platform("Obstacle_Destructible" + suffix, OnTrackPlatform.InteractionTypes.None, 1, 0.0f, 0.0f);
        }
        // This is the only track object with a height offset (1.5) and a length (20).
        Platform("Platform", OnTrackPlatform.InteractionTypes.None, 0, 1.5f, 20.0f);
    }

    private static OnTrackPickup Pickup(string name, OnTrackPickup.PickupType type)
    {
        GameObject go = new GameObject(name);
        OnTrackPickup pickup = go.AddComponent<OnTrackPickup>();
        pickup.pickupType = type;
        pickup.amount = 1;
        Prefab("TrackObjects/" + name, go);
        return pickup;
    }

    /// <summary>
    /// Every platform gets an "Art" child and loads the damage and explosion effects, so
    /// RegisterEffects must already have run. No caller here passes a folder, so all platforms land
    /// in TrackObjects.
    /// </summary>
    private static OnTrackPlatform Platform(string name, OnTrackPlatform.InteractionTypes types, int health, float heightOffset, float length, string folder = "TrackObjects")
    {
        GameObject go = new GameObject(name);
        OnTrackPlatform platform = go.AddComponent<OnTrackPlatform>();
        platform.interactionTypes = types;
        platform.health = health;
        platform.heightOffset = heightOffset;
        platform.platformLength = length;
        platform.artContainer = Node("Art", go.transform);
        platform.damagePFXPrefab = Load("PFX/PFX_Damage");
        platform.destructionPFXPrefab = Load("PFX/PFX_Explosion");
        Prefab(folder + "/" + name, go);
        return platform;
    }

    //-----------------------------------------------------------------------------------
    // Kits: straight, three lanes, one prefab per area for each variant

    private static void RegisterKits()
    {
        // A fresh list each time, so running Register again does not add duplicate kits.
        chunkKits = new List<TrackKit>();
        foreach (string kitName in KitNames)
        {
            foreach (TrackArea area in Areas)
            {
                // Two variants over four areas make eight kits, named like "Kit_Arches_Rooftops"
                // from the enum name.
                GameObject go = new GameObject(kitName + "_" + area);
                TrackKit kit = go.AddComponent<TrackKit>();
                kit.length = KitLength;
                kit.laneWidth = LaneWidth;
                Prefab("TrackKits/" + go.name, go);

                // Chunks name the Batcave kits; the swapper maps them to the area's.
                if (area == TrackArea.Batcave)
                {
                    chunkKits.Add(kit);
                }
            }
        }
    }

    /// <summary>
    /// The swapper's kit groupings: each variant's kits, one per area.
    /// </summary>
    public static List<EnvironmentSwapper.ObjectGrouping> KitGroupings()
    {
        // One grouping per variant, each with four mappings in Areas order. The loaded paths are
        // the ones RegisterKits registered.
        var groupings = new List<EnvironmentSwapper.ObjectGrouping>();
        foreach (string kitName in KitNames)
        {
            var grouping = new EnvironmentSwapper.ObjectGrouping();
            grouping.mappings = new List<EnvironmentSwapper.AreaObjectMapping>();
            foreach (TrackArea area in Areas)
            {
                var mapping = new EnvironmentSwapper.AreaObjectMapping();
                mapping.area = area;
                mapping.trackObjectPrefab = Load("TrackKits/" + kitName + "_" + area);
                grouping.mappings.Add(mapping);
            }
            groupings.Add(grouping);
        }
        return groupings;
    }

    //-----------------------------------------------------------------------------------
    // Chunks (TrackChunks/<folder>/<name>, the folders of the difficulty table; a folder's
    // chunks load in name order)

    private static void RegisterChunks()
    {
        RegisterTutorialChunks();

        // Two stud-only chunks in the Cruise folder, each with nine middle-lane studs at 6, 10 and
        // so on up to 38.
        foreach (string name in new[] { "0_Headstart", "1_Cruise" })
        {
            TrackChunk_New cruise = Chunk("Cruise", name);
            for (float distance = 6.0f; distance < KitLength; distance += 4.0f)
            {
                Place(cruise, "Stud", TrackLane.Middle, distance);
            }
        }

        // Each call puts the obstacles, the platform and the clear lane in three different lanes.
        // A null pickup leaves the clear lane with studs only.
        TrackChunk_New easy = ObstaclesChunk("Easy", "Obstacles", TrackLane.Middle, TrackLane.Left, TrackLane.Right, "Pickup_Shield");
        // The grapple point is at 24 and its landing volume at 38.
        GrapplePoint(easy, 24.0f, 38.0f);
        ObstaclesChunk("Medium", "Obstacles_A", TrackLane.Middle, TrackLane.Left, TrackLane.Right, "Pickup_Shield");
        ObstaclesChunk("Medium", "Obstacles_B", TrackLane.Left, TrackLane.Right, TrackLane.Middle, "Pickup_Invincibility");
        TrackChunk_New grapple = ObstaclesChunk("Medium", "Obstacles_Grapple", TrackLane.Right, TrackLane.Middle, TrackLane.Left, null);
        GrapplePoint(grapple, 20.0f, 38.0f);
        ObstaclesChunk("Hard", "Obstacles_A", TrackLane.Middle, TrackLane.Left, TrackLane.Right, "Pickup_Shield");
        ObstaclesChunk("Hard", "Obstacles_B", TrackLane.Left, TrackLane.Right, TrackLane.Middle, null);
        ObstaclesChunk("Hard", "Obstacles_C", TrackLane.Right, TrackLane.Middle, TrackLane.Left, "Pickup_Invincibility");

        // The Boss volume is at 10, followed by five middle studs at 20, 24, 28, 32 and 36.
        TrackChunk_New bossStart = Chunk("BatCave_Boss", "Boss_Start");
        Volume(bossStart, TriggerVolume.Type.Boss, 10.0f);
        Studs(bossStart, TrackLane.Middle, 20.0f, 36.0f);

        Studs(Chunk("Boss_Arena", "Arena_A"), TrackLane.Middle, 6.0f, 36.0f);
        // Arena_B lines both side lanes with eight studs each, from 6 to 34; 38 exceeds the end
        // value of 36.
        TrackChunk_New arena = Chunk("Boss_Arena", "Arena_B");
        Studs(arena, TrackLane.Left, 6.0f, 36.0f);
        Studs(arena, TrackLane.Right, 6.0f, 36.0f);
    }

    /// <summary>
    /// The tutorial's chunks in order: a prompt each, standing just before what it teaches.
    /// </summary>
    private static void RegisterTutorialChunks()
    {
        // Three middle studs at 4, 8 and 12 lead to the prompt at 16. A jump obstacle at 26 blocks
        // the middle lane while studs from 24 to 32 wait in the left lane.
        TrackChunk_New left = Chunk("Tutorial", "1_SwipeLeft");
        Studs(left, TrackLane.Middle, 4.0f, 12.0f);
        Volume(left, TriggerVolume.Type.Tutorial_SwipeLeft, 16.0f);
        Place(left, "Obstacle_Jump", TrackLane.Middle, 26.0f);
        Studs(left, TrackLane.Left, 24.0f, 32.0f);

        TrackChunk_New right = Chunk("Tutorial", "2_SwipeRight");
        Volume(right, TriggerVolume.Type.Tutorial_SwipeRight, 16.0f);
        Place(right, "Obstacle_Jump", TrackLane.Left, 26.0f);
        Studs(right, TrackLane.Middle, 24.0f, 32.0f);

        TrackChunk_New up = Chunk("Tutorial", "3_SwipeUp");
        Volume(up, TriggerVolume.Type.Tutorial_SwipeUp, 16.0f);
        Place(up, "Obstacle_Jump", TrackLane.Middle, 20.0f);
        Studs(up, TrackLane.Middle, 28.0f, 32.0f);

        TrackChunk_New down = Chunk("Tutorial", "4_SwipeDown");
        Volume(down, TriggerVolume.Type.Tutorial_SwipeDown, 16.0f);
        Place(down, "Obstacle_Slide", TrackLane.Middle, 20.0f);
        Studs(down, TrackLane.Middle, 28.0f, 32.0f);

        TrackChunk_New projectile = Chunk("Tutorial", "5_Projectile");
        Volume(projectile, TriggerVolume.Type.Tutorial_UseProjectile, 10.0f);
        Place(projectile, "Obstacle_Destructible", TrackLane.Middle, 24.0f);

        TrackChunk_New grapple = Chunk("Tutorial", "6_Grapple");
        Volume(grapple, TriggerVolume.Type.Tutorial_UseGrapple, 8.0f);
        GrapplePoint(grapple, 24.0f, 38.0f);

        TrackChunk_New vehicleA = Chunk("Tutorial", "7_VehicleA");
        Volume(vehicleA, TriggerVolume.Type.Tutorial_UseVehicleA, 16.0f);
        Studs(vehicleA, TrackLane.Middle, 20.0f, 36.0f);

        TrackChunk_New vehicleB = Chunk("Tutorial", "8_VehicleB");
        Volume(vehicleB, TriggerVolume.Type.Tutorial_UseVehicleB, 16.0f);
        Studs(vehicleB, TrackLane.Middle, 20.0f, 36.0f);
    }

    /// <summary>
    /// Studs to start, then in the obstacle lane one to jump, one to slide under and one for a
    /// batarang; a raised platform with studs in another lane, and a clear lane of studs.
    /// </summary>
    private static TrackChunk_New ObstaclesChunk(string folder, string name, TrackLane obstacleLane, TrackLane platformLane, TrackLane clearLane, string pickup)
    {
        TrackChunk_New chunk = Chunk(folder, name);
        // With a spacing of 2, studs at 4, 6 and 8 lead in, followed by the jump at 14, the slide
        // at 24 and the destructible at 34, ten apart.
        Studs(chunk, obstacleLane, 4.0f, 8.0f, 2.0f);
        Place(chunk, "Obstacle_Jump", obstacleLane, 14.0f);
        Place(chunk, "Obstacle_Slide", obstacleLane, 24.0f);
        Place(chunk, "Obstacle_Destructible", obstacleLane, 34.0f);

        Place(chunk, "Platform", platformLane, 6.0f);
        // The platform is placed at 6, with studs at 10, 14 and 18 in its lane.
        Studs(chunk, platformLane, 10.0f, 18.0f);

        // The clear lane gets studs at 14, 24 and 34, and the pickup at 19 falls between the first
        // two.
        Studs(chunk, clearLane, 14.0f, 34.0f, 10.0f);
        if (pickup != null)
        {
            Place(chunk, pickup, clearLane, 19.0f);
        }
        return chunk;
    }

    private static TrackChunk_New Chunk(string folder, string name)
    {
        GameObject go = new GameObject(name);
        TrackChunk_New chunk = go.AddComponent<TrackChunk_New>();
        chunk.objectData = new List<TrackObjectData>();
        // Each chunk gets its own copy of the kit list, holding the Batcave kits of both variants.
        chunk.kitPrefabs = new List<TrackKit>(chunkKits);
        chunk.trackObjects = new List<TrackObject>();
        Prefab("TrackChunks/" + folder + "/" + name, go);
        return chunk;
    }

    private static void Place(TrackChunk_New chunk, string trackObject, TrackLane lane, float distance)
    {
        TrackObjectData data = new TrackObjectData();
        data.prefab = Load("TrackObjects/" + trackObject);
        // Distance runs along negative z: a distance of 14 becomes z = -14, with x from LaneX and
        // y = 0.
        data.transformPosition = new Vector3(LaneX(lane), 0.0f, -distance);
        data.transformRotation = Quaternion.identity;
        data.transformScale = Vector3.one;
        chunk.objectData.Add(data);
    }

    private static void Studs(TrackChunk_New chunk, TrackLane lane, float from, float to, float spacing = 4.0f)
    {
        // The end value is included: from 4 to 12 places studs at 4, 8 and 12. If from is greater
        // than to, nothing is placed.
        for (float distance = from; distance <= to; distance += spacing)
        {
            Place(chunk, "Stud", lane, distance);
        }
    }

    private static TriggerVolume Volume(TrackChunk_New chunk, TriggerVolume.Type type, float distance)
    {
        // The volume is a child node of the chunk, named after its type, at x = 0 and z =
        // -distance. It is not added to objectData.
        TriggerVolume volume = Node(type.ToString(), chunk.transform, new Vector3(0.0f, 0.0f, -distance)).AddComponent<TriggerVolume>();
        volume.type = type;
        return volume;
    }

    private static void GrapplePoint(TrackChunk_New chunk, float distance, float landingDistance)
    {
        // The grapple point sits 8 units above the track at the given distance, linked to a
        // GrappleDestination volume at landingDistance.
        TrackObjectGrappleBeamPoint point = Node("GrapplePoint", chunk.transform, new Vector3(0.0f, 8.0f, -distance)).AddComponent<TrackObjectGrappleBeamPoint>();
        point.destinationVolume = Volume(chunk, TriggerVolume.Type.GrappleDestination, landingDistance);
    }

    //-----------------------------------------------------------------------------------
    // The track

    private static void RegisterTrack()
    {
        GameObject go = new GameObject("Track");
        Track track = go.AddComponent<Track>();
        // The track is set to 5 chunks in total and a streamOutDistance of 5.
        track.totalChunkCount = 5;
        track.streamOutDistance = 5.0f;
        track.laneWidth = LaneWidth;

        ChunkLists_New chunkLists = go.AddComponent<ChunkLists_New>();
        // TrackDifficulties is loaded here but not registered in this file. The resourceFolder
        // matches the "TrackChunks/" prefix that Chunk registers under.
        chunkLists.databaseCSV = Resources.Load<TextAsset>("TrackDifficulties");
        chunkLists.resourceFolder = "TrackChunks";

        Prefab("Round/Track", go);
    }
}
