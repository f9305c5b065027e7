/*
 * Assembles the round's half of the scene under one "Round" object. It builds the in-game screens
 * under "GameUI", a game-data object with upgrade cost tables, camera and voice managers, an
 * environment swapper, three object pools and the goal database, then creates the runner last and
 * hands it the screens and its follow camera. One goal-display prefab reference is loaded once and
 * shared by the end-of-round screen, the pause menu and the goal database. The goal database also
 * finds its notice by child names that BuildHUD creates, so those names bind the two methods
 * together. RegisterPrefabs only hands registration to two prefab registries and builds nothing in
 * the scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static SceneNodes;

/// <summary>
/// The round's part of the scene: the game runner with its follow camera, the databases, pools and
/// managers it leans on, and the in-game screens. The runner's object is switched off between
/// rounds and during the continue, so the screens and services sit beside it under "Round".
/// </summary>
public static class RoundScene
{
    /// <summary>
    /// Builds no scene objects: it forwards to the round and boss prefab registries in that order.
    /// </summary>
    public static void RegisterPrefabs()
    {
        RoundPrefabs.Register();
        BossPrefabs.Register();
    }

    //-----------------------------------------------------------------------------------

    public static GameObject Build()
    {
        // Every node below is parented under this root, so the caller gets the whole round as one
        // object to place, switch or destroy.
        GameObject root = new GameObject("Round");

        // The screens first: the goal notice lives on the HUD.
        Transform gameUI = Node("GameUI", root.transform).transform;
        // Loaded once and passed to EOR, the pause menu and GoalDatabase, so all three show goals
        // from the same prefab object.
        GameObject goalDisplayPrefab = Resources.Load<GameObject>("Round/GoalDisplay");
        // The HUD is kept because GoalDatabase later reads its "GoalNotice" child and the runner
        // takes the same reference.
        HUD hud = BuildHUD(gameUI);
        EOR eor = BuildEOR(gameUI, goalDisplayPrefab);
        // The DJ mode and tutorial screens are built for their place in the hierarchy; Build keeps
        // no reference to either.
        BuildDJMode(gameUI);
        PauseMenu pauseMenu = BuildPauseMenu(gameUI, goalDisplayPrefab);
        BuildTutorialScreens(gameUI);

        GameData gameData = Node("GameData", root.transform).AddComponent<GameData>();
        // Each table has five entries and doubles at every step, e.g. 500, 1000, 2000, 4000, 8000;
        // common starts at half that (250) and epic at double (1000, ending at 16000).
        gameData.batarangUpgradeCosts = new List<int> { 500, 1000, 2000, 4000, 8000 };
        gameData.magnetUpgradeCosts = new List<int> { 500, 1000, 2000, 4000, 8000 };
        gameData.shieldUpgradeCosts = new List<int> { 500, 1000, 2000, 4000, 8000 };
        gameData.commonUpgradeCosts = new List<int> { 250, 500, 1000, 2000, 4000 };
        gameData.rareUpgradeCosts = new List<int> { 500, 1000, 2000, 4000, 8000 };
        gameData.epicUpgradeCosts = new List<int> { 1000, 2000, 4000, 8000, 16000 };

        Node("CameraManager", root.transform).AddComponent<CameraManager>();
        Node("VOHandler", root.transform).AddComponent<VOHandler>();

        EnvironmentSwapper swapper = Node("EnvironmentSwapper", root.transform).AddComponent<EnvironmentSwapper>();
        // The kit groupings come from RoundPrefabs, so the swapper and the prefab registry must
        // agree on the same kits.
        swapper.trackGroupings = RoundPrefabs.KitGroupings();
        swapper.trackObjectMappingsCSV = Resources.Load<TextAsset>("TrackObjectMappings");

        // Each pool object carries a GenericObjectPool and its specific pool side by side on the
        // same GameObject; the same pairing is repeated for kits, track objects and particle
        // effects.
        Transform pools = Node("Pools", root.transform).transform;
        GameObject kitPool = Node("TrackKitPool", pools);
        kitPool.AddComponent<GenericObjectPool>();
        kitPool.AddComponent<TrackKitPool>();
        GameObject objectPool = Node("TrackObjectPool", pools);
        objectPool.AddComponent<GenericObjectPool>();
        objectPool.AddComponent<TrackObjectPool>();
        GameObject pfxPool = Node("PFXPool", pools);
        pfxPool.AddComponent<GenericObjectPool>();
        pfxPool.AddComponent<PFXPool>();

        GoalDatabase goals = Node("GoalDatabase", root.transform).AddComponent<GoalDatabase>();
        goals.databaseCSV = Resources.Load<TextAsset>("Goals");
        goals.goalDisplayPrefab = goalDisplayPrefab;
        // Depends on BuildHUD naming a child "GoalNotice" and adding an Animator to it;
        // Transform.Find also searches inactive children, which matters because the HUD and the
        // notice are both built inactive. A rename in BuildHUD makes Find return null and this
        // line throw.
        goals.goalCompleteAnimator = hud.transform.Find("GoalNotice").GetComponent<Animator>();
        // "Holder" is the empty child that BuildHUD creates under the notice; it must keep that
        // name for this lookup.
        goals.goalDisplayHolder = goals.goalCompleteAnimator.transform.Find("Holder").gameObject;
        // The goal-complete notice is given four seconds of display time.
        goals.goalCompleteDisplayDuration = 4.0f;

        // The runner wakes last: it makes the player and the track.
        GameObject game = Node("Game", root.transform);
        GameEndlessRunner runner = game.AddComponent<GameEndlessRunner>();
        runner.playerPrefab = Resources.Load<GameObject>("Round/Player");
        runner.trackPrefab = Resources.Load<GameObject>("Round/Track");
        runner.hud = hud;
        runner.eor = eor;
        runner.pauseMenu = pauseMenu;
        runner.maxContinues = 1;
        // The camera becomes a child of the runner's "Game" object, so it is switched on and off
        // together with the runner.
        runner.followCamera = BuildFollowCamera(game.transform);

        return root;
    }

    //-----------------------------------------------------------------------------------

    private static FollowCameraController BuildFollowCamera(Transform parent)
    {
        // The camera's starting field of view of 60 degrees matches the Character profile's fov
        // below.
        GameObject go = Node("FollowCamera", parent);
        Camera camera = go.AddComponent<Camera>();
        camera.fieldOfView = 60.0f;
        camera.nearClipPlane = 0.3f;
        camera.farClipPlane = 300.0f;

        FollowCameraController controller = go.AddComponent<FollowCameraController>();
        controller.moveWithPlayerPercent = 0.25f;
        controller.fallGravity = 9.8f;
        // Arguments run: type, distance, height, pitch, interpolation time, fov, next. The view
        // pulls back and widens through the grapple states, e.g. Character is 6 back at 60 degrees
        // and GrappleSwing is 9 back at 75 degrees with zero pitch. GrappleFall is the only
        // profile that names a next camera (Character); every other profile names None.
        controller.profiles = new List<FollowCameraController.CameraProfile>
        {
            Profile(CameraProfileType.Character, 6.0f, 3.5f, 12.0f, 0.5f, 60.0f, CameraProfileType.None),
            Profile(CameraProfileType.GrappleFire, 7.0f, 4.0f, 15.0f, 0.3f, 65.0f, CameraProfileType.None),
            Profile(CameraProfileType.GrapplePull, 8.0f, 4.0f, 10.0f, 0.5f, 70.0f, CameraProfileType.None),
            Profile(CameraProfileType.GrappleSwing, 9.0f, 2.0f, 0.0f, 0.5f, 75.0f, CameraProfileType.None),
            Profile(CameraProfileType.GrappleFall, 7.0f, 4.0f, 12.0f, 0.5f, 65.0f, CameraProfileType.Character),
        };
        // Arguments run: type, speed, magnitude, duration. All three grow together from Small to
        // Large, e.g. magnitude goes 0.1, 0.25, 0.5.
        controller.shakeProfiles = new List<CameraShake>
        {
            Shake(CameraShakeType.Small, 4.0f, 0.1f, 0.3f),
            Shake(CameraShakeType.Medium, 6.0f, 0.25f, 0.5f),
            Shake(CameraShakeType.Large, 8.0f, 0.5f, 0.8f),
        };
        return controller;
    }

    /// <summary>
    /// All five numeric settings are floats passed by position, so swapping two of them (say
    /// distance and height) still compiles and silently changes the camera.
    /// </summary>
    private static FollowCameraController.CameraProfile Profile(CameraProfileType type, float distance, float height, float pitch, float interpolationTime, float fov, CameraProfileType next)
    {
        var profile = new FollowCameraController.CameraProfile();
        profile.type = type;
        profile.distance = distance;
        profile.height = height;
        profile.pitch = pitch;
        profile.interpolationTime = interpolationTime;
        profile.fovDegrees = fov;
        profile.nextCamera = next;
        return profile;
    }

    /// <summary>
    /// Like Profile, this fills a new instance field by field; speed, magnitude and duration are
    /// all floats, so their order at the call sites matters.
    /// </summary>
    private static CameraShake Shake(CameraShakeType type, float speed, float magnitude, float duration)
    {
        var shake = new CameraShake();
        shake.type = type;
        shake.speed = speed;
        shake.magnitude = magnitude;
        shake.duration = duration;
        return shake;
    }

    //-----------------------------------------------------------------------------------
    // In-game screens

    private static HUD BuildHUD(Transform parent)
    {
        GameObject go = Node("HUD", parent);
        HUD hud = go.AddComponent<HUD>();
        // Counters start at "0m" and "0" until the HUD component writes real values.
        hud.distanceText = Label("Distance", go.transform, "0m");
        hud.studsText = Label("Studs", go.transform, "0");
        hud.pauseButton = ButtonNode("PauseButton", go.transform, "Pause");
        hud.vehicleButton = ButtonNode("VehicleButton", go.transform, "Vehicle");

        // The boss bar keeps its own Animator, fill transform and text, and is hidden at the end
        // of this block separately from the HUD.
        hud.bossHealthBar = Node("BossHealthBar", go.transform);
        hud.bossHealthAnimator = hud.bossHealthBar.AddComponent<Animator>();
        hud.bossHealthFill = Node("Fill", hud.bossHealthBar.transform).transform;
        hud.bossHealthText = Label("Health", hud.bossHealthBar.transform, "");
        hud.bossHealthBar.SetActive(false);

        HUDGrapplePoint grapplePoint = Node("GrapplePoint", go.transform).AddComponent<HUDGrapplePoint>();
        grapplePoint.tutorialHighlight = Node("Highlight", grapplePoint.transform);
        // This label sits under the highlight, so it shows only while the highlight is active.
        Label("Label", grapplePoint.tutorialHighlight.transform, "Tap the grapple point");
        grapplePoint.tutorialHighlight.SetActive(false);

        // The goal-complete notice; GoalDatabase puts its goal row in the holder.
        GameObject notice = Node("GoalNotice", go.transform);
        notice.AddComponent<Animator>();
        Label("Title", notice.transform, "Goal complete!");
        // Must stay named "Holder" for GoalDatabase's lookup in Build.
        Node("Holder", notice.transform);
        notice.SetActive(false);

        // The whole HUD starts hidden. The boss bar, grapple highlight and notice were each hidden
        // on their own, so they stay hidden when the HUD is switched on.
        go.SetActive(false);
        return hud;
    }

    private static EOR BuildEOR(Transform parent, GameObject goalDisplayPrefab)
    {
        GameObject go = Node("EOR", parent);
        EOR eor = go.AddComponent<EOR>();
        eor.distanceText = Label("Distance", go.transform, "");
        eor.studsText = Label("Studs", go.transform, "");
        eor.goalsPrefab = goalDisplayPrefab;
        eor.goalsContainer = Node("Goals", go.transform);
        // These three buttons are created but not assigned to any EOR field here.
        ButtonNode("RestartButton", go.transform, "Restart");
        ButtonNode("QuitButton", go.transform, "Quit");
        ButtonNode("StoreButton", go.transform, "Store");
        go.SetActive(false);
        return eor;
    }

    private static DJMode BuildDJMode(Transform parent)
    {
        GameObject go = Node("DJMode", parent);
        DJMode djMode = go.AddComponent<DJMode>();
        djMode.timerText = Label("Timer", go.transform, "");
        djMode.hitsText = Label("Hits", go.transform, "");
        // The DJ mode lasts five seconds and needs six hits to win, with two per continue used as
        // a separate setting.
        djMode.duration = 5.0f;
        djMode.hitsToWin = 6;
        djMode.hitsPerContinueUsed = 2;
        go.SetActive(false);
        return djMode;
    }

    private static PauseMenu BuildPauseMenu(Transform parent, GameObject goalDisplayPrefab)
    {
        GameObject go = Node("PauseMenu", parent);
        PauseMenu pauseMenu = go.AddComponent<PauseMenu>();
        Label("Title", go.transform, "Paused");
        // All four music and SFX toggles start hidden through Toggle, so none shows until
        // PauseMenu switches one on.
        pauseMenu.musicOn = Toggle("MusicOn", go.transform, "Music: on");
        pauseMenu.musicOff = Toggle("MusicOff", go.transform, "Music: off");
        pauseMenu.sfxOn = Toggle("SfxOn", go.transform, "SFX: on");
        pauseMenu.sfxOff = Toggle("SfxOff", go.transform, "SFX: off");
        pauseMenu.goalsPrefab = goalDisplayPrefab;
        pauseMenu.goalsContainer = Node("Goals", go.transform);
        ButtonNode("ResumeButton", go.transform, "Resume");
        ButtonNode("RestartButton", go.transform, "Restart");
        ButtonNode("HomeButton", go.transform, "Home");
        go.SetActive(false);
        return pauseMenu;
    }

    /// <summary>
    /// Builds an ordinary labelled button and switches it off.
    /// </summary>
    private static GameObject Toggle(string name, Transform parent, string caption)
    {
        GameObject go = ButtonNode(name, parent, caption);
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Awake on the scene load registers it and hides it until a round's tutorial or DJ mode.
    /// </summary>
    private static TutorialScreens BuildTutorialScreens(Transform parent)
    {
        GameObject go = Node("TutorialScreens", parent);
        TutorialScreens screens = go.AddComponent<TutorialScreens>();
        // Each overlay is returned as its Animator and starts inactive via Overlay.
        screens.swipeOverlay = Overlay("SwipeOverlay", go.transform, "Swipe in the direction of the arrow");
        screens.projectileOverlayA = Overlay("ProjectileOverlayA", go.transform, "Tap the screen to throw a batarang");
        screens.projectileOverlayB = Overlay("ProjectileOverlayB", go.transform, "Batarangs smash obstacles ahead of you");
        screens.grappleOverlay = Overlay("GrappleOverlay", go.transform, "Tap grapple points to swing over danger");
        screens.vehicleOverlayA = Overlay("VehicleOverlayA", go.transform, "Your vehicle is ready");
        screens.vehicleOverlayB = Overlay("VehicleOverlayB", go.transform, "Tap the vehicle button to drive");
        screens.djModeOverlay = Overlay("DJModeOverlay", go.transform, "Tap to the beat to carry on");
        // Only the DJ mode overlay gets a responder, and the responder points back at the screens
        // component that holds it.
        screens.djModeOverlay.gameObject.AddComponent<TutorialScreenAnimationResponder>().tutorials = screens;
        return screens;
    }

    /// <summary>
    /// Returns the Animator rather than the GameObject; callers reach the object through
    /// animator.gameObject, as the DJ mode responder line does.
    /// </summary>
    private static Animator Overlay(string name, Transform parent, string text)
    {
        GameObject go = Node(name, parent);
        Animator animator = go.AddComponent<Animator>();
        Label("Text", go.transform, text);
        go.SetActive(false);
        return animator;
    }
}
