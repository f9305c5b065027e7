using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A round's jobs: launch and track, input, track objects, death and continue, pause, goals,
/// tutorial, follow camera; then the rules they rest on, and the mended slips.
/// Outside the tutorial a round runs two cruise chunks of studs, then the Easy chunk: studs, then
/// in the middle lane an obstacle to jump at 14 m, one to slide under at 24 m and a destructible
/// one at 34 m, a platform in the left lane, a right lane clear but for studs and a shield, and a
/// grapple point above 24 m. The player runs 12 m a second there.
/// </summary>
public class RoundTests
{
    const string Launch = "call TitleScreen.LaunchGame";
    // Ends with the player about 87 m in: a swipe up then jumps the obstacle at 94 m, a swipe
    // down slides under the one at 104 m and a tap smashes the one at 114 m.
    const string ToFirstObstacle = "wait 6.8";
    const string Tap = "touch 540 960";
    // On the grapple point above 104 m, seen from about 82 m.
    const string TapGrapplePoint = "touch 540 1600";

    static Game RoundWithoutTutorial()
    {
        return new Game().Do("key T", Launch);
    }

    static bool Unlocked(string character)
    {
        return PlayerSaveData.IsCharacterUnlocked(CharacterDatabase.GetCharacterData(character));
    }

    //-----------------------------------------------------------------------------------
    // The jobs

    [Fact]
    public void BuilderStartRunsTheTrackAndTheHud()
    {
        using var game = new Game();
        game.Do("key T", "call TitleScreen.LaunchCostumeSelect", "call CostumeSelect.LaunchVehicleSelect", "call Builder.LaunchGame");
        Track track = game.Active<GameEndlessRunner>().track;
        // Difficulty 1 forces its cruise chunk twice, then the Easy row is at work.
        Assert.Equal(new[] { "1_Cruise(Clone)", "1_Cruise(Clone)", "Obstacles(Clone)", "Obstacles(Clone)", "Obstacles(Clone)" },
                     track.trackPieces.Select(piece => piece.chunk.name));
        Assert.Equal(2, track.currentDifficultyIndex);
        // The seed's first area is Arkham: kits and objects are its own.
        Assert.All(track.trackPieces, piece => Assert.EndsWith("_Arkham(Clone)", piece.kit.name));
        Assert.Contains(track.trackPieces[2].chunk.trackObjects, trackObject => trackObject.name == "Obstacle_Jump_Asylum(Clone)");

        game.Do("wait 2");
        Assert.StartsWith("Round/GameUI/HUD/Distance: 25m\nRound/GameUI/HUD/Studs: 5\n", game.Shown("HUD"));

        // The clear lane, then far enough that three more chunks streamed in.
        game.Do("swipe right", "wait 11");
        Assert.True(game.Active<Player>().alive);
        Assert.Equal(5, track.trackPieces.Count);
        Assert.Equal("Obstacles(Clone)", track.trackPieces[0].chunk.name);
        Assert.Equal("Boss_Start(Clone)", track.trackPieces[4].chunk.name);
        Assert.Equal(4, track.currentDifficultyIndex);
        Assert.Contains("HUD/Distance: 166m", game.Shown("HUD"));
    }

    [Fact]
    public void SwipesMoveThePlayerAndTapsThrowOrGrapple()
    {
        using var game = RoundWithoutTutorial();
        Player player = game.Active<Player>();
        game.Do("wait 2.5", "swipe left");
        Assert.Equal(TrackLane.Left, player.lane);
        game.Do("swipe right");
        Assert.Equal(TrackLane.Middle, player.lane);
        game.Do("swipe up");
        Assert.True(player.movement.isJumping);
        Assert.Contains("Jump", player.character.animator.triggers);
        game.Do("swipe down");
        Assert.True(player.movement.isSliding);

        // The batarang flies at the destructible obstacle at 114 m; one of three is in the air.
        game.Printed();
        game.Do(Tap);
        Assert.Contains("audio: Play Batarang_Throw", game.Printed());
        Assert.Equal(2, player.projectilesRemaining);

        // A tap on the grapple point is its interaction point's: no batarang.
        game.Do("wait 0.2", TapGrapplePoint);
        string printed = game.Printed();
        Assert.Contains("audio: Play Grapple_Fire", printed);
        Assert.DoesNotContain("Batarang_Throw", printed);
        Assert.True(player.IsUsingPowerUp(PowerUpType.GrappleBeam));
    }

    [Fact]
    public void TrackObjectsAreCollectedAvoidedOrHitAndReportedToGoals()
    {
        using var game = RoundWithoutTutorial();
        Player player = game.Active<Player>();
        game.Do(ToFirstObstacle, "swipe up", "swipe down", Tap, "wait 1");
        string printed = game.Printed();
        Assert.True(player.alive);
        Assert.Contains("audio: Play Pickup_Stud", printed);
        Assert.Contains("[GoalDatabase] complete: DistanceSingleRun", printed);
        Assert.Contains("[GoalDatabase] complete: CollectPickup", printed);
        Assert.Contains("[GoalDatabase] complete: AvoidObstacleJump", printed);
        Assert.Contains("audio: Play Batarang_Throw", printed);
        Assert.DoesNotContain(player.currentKit.previousKit.chunk.trackObjects, trackObject => trackObject != null && trackObject.name.StartsWith("Obstacle_Destructible"));

        // The next chunk's platform lifts the left lane.
        game.Do("swipe left");
        Assert.Equal(1.5f, player.movement.groundHeight);
        Assert.Equal(1.5f, player.transform.position.y);
        game.Do("wait 2");
        Assert.Equal(0.0f, player.movement.groundHeight);

        // The next round's goals are the slide and the destroy: both are reported.
        game.Do("call HUD.OnPauseButtonPressed", "call PauseMenu.RestartButtonPressed", ToFirstObstacle, "swipe up", "swipe down", Tap, "wait 1");
        printed = game.Printed();
        Assert.Contains("[GoalDatabase] complete: AvoidObstacleSlide", printed);
        Assert.Contains("[GoalDatabase] complete: DestroyObstacle", printed);

        // Staying in the middle lane, the next jump obstacle kills.
        game.Do("wait 1.5");
        Assert.False(player.alive);
        Assert.Contains("audio: Play Player_Death", game.Printed());
    }

    [Fact]
    public void DeathOffersDJModeOnceThenTheEndOfRound()
    {
        using var game = RoundWithoutTutorial();
        Player player = game.Active<Player>();
        // Jumped, then killed by the slide obstacle; the fade ends the death sequence.
        game.Do(ToFirstObstacle, "swipe up", "wait 1");
        Assert.Contains("begin player death sequence", game.Printed());
        Assert.DoesNotContain("HUD/Distance", game.Shown("HUD"));
        game.Do("wait 2");
        Assert.Equal("Round/GameUI/DJMode/Timer: 5\nRound/GameUI/DJMode/Hits: 0/6", game.Shown("DJMode"));
        Assert.Contains("DJModeOverlay/Text: Tap to the beat to carry on", game.Shown("TutorialScreens"));
        Assert.NotNull(game.Active<DJModeBackground>());

        // Time runs out: the end of round.
        game.Do("wait 5.5");
        string eor = game.Shown("EOR");
        Assert.Contains("EOR/Distance: 104m", eor);
        Assert.Contains("EOR/Studs: " + player.studs, eor);
        Assert.Contains("Description: Jump over 1 obstacles.", eor);
        Assert.Empty(game.Shown("DJMode"));

        // Restart goes to the costume select, and from it to a new round, whose goals include DJ mode.
        game.Do("call EOR.Restart", "wait 0.5");
        Assert.NotNull(game.Active<CostumeSelect>());
        // It starts with its two cruise chunks again: the jump obstacle at 94 m kills.
        game.Do("call CostumeSelect.LaunchVehicleSelect", "call Builder.LaunchGame");
        Assert.Equal(2, game.Active<GameEndlessRunner>().track.trackPieces.Count(piece => piece.chunk.name == "1_Cruise(Clone)"));
        game.Do("wait 9.5");
        Assert.False(player.alive);
        game.Do(Tap, Tap, Tap, Tap, Tap, Tap, "wait 0.5");
        Assert.Contains("[GoalDatabase] complete: CompleteDJ", game.Printed());
        Assert.True(player.alive);
        Assert.True(player.IsUsingPowerUp(PowerUpType.Invincibility));
        // Back on the track where it fell, running on.
        Assert.Contains("HUD/Distance: 103m", game.Shown("HUD"));

        // Past the flashing, the second death goes straight to the end of round; its store button
        // comes back to it.
        game.Do("wait 6");
        Assert.Empty(game.Shown("DJMode"));
        Assert.Contains("EOR/Distance: 134m", game.Shown("EOR"));
        game.Do("call EOR.Store");
        Assert.Empty(game.Shown("EOR"));
        game.Do("call StoreScreen.OnBackButtonPressed");
        Assert.Contains("EOR/Distance: 134m", game.Shown("EOR"));
        game.Do("call EOR.Quit", "wait 0.5");
        Assert.Empty(game.Shown("Round"));
        Assert.Contains("TitleScreen/PlayButton", game.Shown("TitleScreen"));
    }

    [Fact]
    public void PauseMenuFreezesTheRoundAndItsButtonsWork()
    {
        using var game = RoundWithoutTutorial();
        Player player = game.Active<Player>();
        game.Do("wait 1", "call HUD.OnPauseButtonPressed");
        string menu = game.Shown("PauseMenu");
        Assert.Contains("PauseMenu/MusicOn/Label: Music: on", menu);
        Assert.Contains("PauseMenu/SfxOn/Label: SFX: on", menu);
        Assert.Equal(3, menu.Split('\n').Count(line => line.Contains("/Goals/") && line.Contains("/Description: ")));
        Assert.Contains("audio: PauseAll", game.Printed());
        string hud = game.Shown("HUD");
        game.Do("wait 2");
        Assert.Equal(hud, game.Shown("HUD"));
        Assert.Equal(0.0f, player.character.animator.speed);

        game.Do("call PauseMenu.ToggleMusic", "call PauseMenu.ToggleSFX");
        string printed = game.Printed();
        Assert.Contains("audio: SetCategoryVolume Music 0", printed);
        Assert.Contains("audio: SetCategoryVolume SFX 0", printed);
        Assert.Contains("save_music_muted\t1", File.ReadAllText(game.saveFile));
        Assert.Contains("PauseMenu/SfxOff/Label: SFX: off", game.Shown("PauseMenu"));

        game.Do("call PauseMenu.ResumeButtonPressed", "wait 1");
        Assert.Contains("audio: UnpauseAll", game.Printed());
        Assert.NotEqual(hud, game.Shown("HUD"));
        Assert.Equal(1.0f, player.character.animator.speed);

        // The system's pause opens the menu, once.
        game.Do("app-pause");
        Assert.Contains("PauseMenu/MusicOff/Label: Music: off", game.Shown("PauseMenu"));
        game.Printed();
        game.Do("app-pause");
        Assert.DoesNotContain("PauseAll", game.Printed());

        game.Do("call PauseMenu.RestartButtonPressed");
        Assert.Contains("HUD/Distance: 5m", game.Shown("HUD"));
        game.Do("call HUD.OnPauseButtonPressed", "call PauseMenu.HomeButtonPressed", "wait 0.5");
        Assert.Empty(game.Shown("Round"));
        Assert.Contains("TitleScreen/PlayButton", game.Shown("TitleScreen"));

        // Left, then restarted, from the system's pause during an area transition: the next
        // transition plays, and the round after runs its track to the jump obstacle at 94 m.
        const string Transition = "call GameEndlessRunner.SkipToBoss Joker";
        game.Do(Launch, Transition, "app-pause", "call PauseMenu.HomeButtonPressed", "wait 0.5", Launch);
        game.Printed();
        game.Do(Transition, "app-pause", "call PauseMenu.RestartButtonPressed", "wait 8.5");
        printed = game.Printed();
        Assert.Contains("audio: Play Transition", printed);
        Assert.Contains("audio: Play Player_Death", printed);
    }

    [Fact]
    public void GoalsAdvanceGiveRewardsAndSurviveARestart()
    {
        string saveFile;
        using (var game = RoundWithoutTutorial())
        {
            saveFile = game.saveFile;
            Assert.Contains("Description: Travel 30m in a single run.", game.Do("call HUD.OnPauseButtonPressed").Shown("PauseMenu"));
            game.Do("call PauseMenu.ResumeButtonPressed", "wait 2");
            string notice = game.Shown("GoalNotice");
            Assert.Contains("Description: Travel 30m in a single run.", notice);
            Assert.Contains("Reward: 250 Coins!", notice);
            Assert.Equal(250 + game.Active<Player>().studs, PlayerSaveData.GetCurrency(PlayerSaveData.CurrencyType.Coins));

            // The notice leaves after its four seconds, paused or not; the studs goal is at 8 of 10.
            game.Do("call HUD.OnPauseButtonPressed", "wait 4");
            Assert.Equal("Out", game.Active<GoalDatabase>().goalCompleteAnimator.triggers.Last());
            Assert.Contains("Progress: 80%", game.Shown("PauseMenu"));
            Assert.False(Unlocked("robin"));
        }

        using (var game = new Game(saveFile: saveFile))
        {
            game.Do(Launch, "call HUD.OnPauseButtonPressed");
            string goals = game.Shown("PauseMenu");
            Assert.DoesNotContain("Travel 30m", goals);
            Assert.Contains("Description: Collect 10 Stud pickups.", goals);
            Assert.Contains("Progress: 80%", goals);
            Assert.Contains("Description: Slide under 1 obstacles.", goals);

            // Two more studs: a character; the jump: a vehicle part.
            game.Do("call PauseMenu.ResumeButtonPressed", "wait 0.5");
            Assert.Contains("Reward: Character: Robin", game.Shown("GoalNotice"));
            Assert.True(Unlocked("robin"));
            game.Do("wait 6", "swipe up");
            Assert.Contains("Reward: Vehicle Part: Batcycle Cowl", game.Shown("GoalNotice"));
            Assert.True(PlayerSaveData.IsVehiclePartUnlocked(VehiclePartDatabase.FindPart("hood_batcycle")));
        }
    }

    [Fact]
    public void TotalDistanceGoalAddsUpTheRounds()
    {
        using var game = new Game().Do("key T");
        GoalDatabase goals = game.Active<GoalDatabase>();
        goals.databaseCSV = new TextAsset("total, distance_total, -, 40, 100, 0");
        goals.Awake();
        // About 30 m a round.
        game.Do(Launch, "wait 2", "call HUD.OnPauseButtonPressed", "call PauseMenu.RestartButtonPressed");
        Assert.DoesNotContain("complete: DistanceTotal", game.Printed());
        game.Do("wait 2");
        Assert.Contains("complete: DistanceTotal", game.Printed());
    }

    [Fact]
    public void FirstRoundRunsTheTutorialThenLaterRoundsSkipIt()
    {
        using var game = new Game();
        game.Do(Launch, "wait 1.5");
        Assert.Contains("audio: Play VO_Tutorial_Left", game.Printed());
        Assert.Contains("SwipeOverlay/Text: Swipe in the direction of the arrow", game.Shown("TutorialScreens"));
        Assert.Contains("HUD/Distance: 16m", game.Shown("HUD"));
        Assert.DoesNotContain("PauseButton", game.Shown("HUD"));

        // It waits for the swipe it asks for.
        game.Do("swipe up", "wait 1");
        Assert.Contains("HUD/Distance: 16m", game.Shown("HUD"));
        game.Do("swipe left", "wait 4", "swipe right", "wait 4", "swipe up", "wait 4", "swipe down", "wait 3");
        string printed = game.Printed();
        Assert.Contains("audio: Play VO_Tutorial_Right", printed);
        Assert.Contains("audio: Play VO_Tutorial_Jump", printed);
        Assert.Contains("audio: Play VO_Tutorial_ArmyCrawl", printed);
        Assert.Contains("ProjectileOverlayA/Text", game.Shown("TutorialScreens"));

        // Two pages, then the throw; the grapple's page, then the swing.
        game.Do(Tap, Tap);
        Assert.DoesNotContain("Batarang_Throw", game.Printed());
        game.Do(Tap);
        Assert.Contains("audio: Play Batarang_Throw", game.Printed());
        // A later projectile prompt shows the second page alone; its two taps go on.
        game.Active<Player>().OnTriggerVolumeEnter(Host.ActiveComponents().OfType<TriggerVolume>().First(volume => volume.type == TriggerVolume.Type.Tutorial_UseProjectile));
        game.Do(Tap, Tap, "wait 3");
        Assert.Contains("GrappleOverlay/Text", game.Shown("TutorialScreens"));
        Assert.Contains("save_tutorial_displayed\t1", File.ReadAllText(game.saveFile));
        game.Do(Tap, Tap);
        Assert.Contains("audio: Play Grapple_Fire", game.Printed());

        game.Do("wait 8");
        Assert.Contains("VehicleOverlayA/Text", game.Shown("TutorialScreens"));
        game.Do(Tap, "wait 4");
        Assert.Contains("VehicleOverlayB/Text", game.Shown("TutorialScreens"));
        game.Do(Tap);
        Assert.Contains("audio: Play VO_Tutorial_Worm", game.Printed());
        Assert.Empty(game.Shown("TutorialScreens"));
        Assert.Contains("HUD/VehicleButton/Label: Vehicle", game.Shown("HUD"));
        Assert.Contains("HUD/PauseButton/Label: Pause", game.Shown("HUD"));

        // The next round starts at difficulty 1.
        game.Do("call HUD.OnPauseButtonPressed", "call PauseMenu.RestartButtonPressed", "wait 1.5");
        Assert.Equal("1_Cruise(Clone)", game.Active<GameEndlessRunner>().track.trackPieces[0].chunk.name);
        Assert.DoesNotContain("VO_Tutorial", game.Printed());
        Assert.Empty(game.Shown("TutorialScreens"));
    }

    [Fact]
    public void FollowCameraFollowsLanesAndGrappleProfiles()
    {
        using var game = RoundWithoutTutorial();
        Camera camera = game.Active<FollowCameraController>().GetComponent<Camera>();
        Assert.Equal(new Vector3(0.0f, 3.5f, 6.0f), camera.transform.position);
        Assert.Equal(60.0f, camera.fieldOfView);

        // A quarter of the player's sideways move: the camera stays towards the middle lane.
        game.Do("swipe left");
        Assert.Equal(-2.7f, camera.transform.position.x, 3);
        game.Do("swipe right", "wait 4.9", TapGrapplePoint);
        var fieldsOfView = Enumerable.Range(0, 60).Select(i => { game.Do("wait 0.1"); return Mathf.Round(camera.fieldOfView); }).ToList();
        // Fire, pull, on towards the swing's, back through the fall's to the runner's.
        int widest = fieldsOfView.IndexOf(fieldsOfView.Max());
        Assert.Equal(65.0f, fieldsOfView[0]);
        Assert.Contains(70.0f, fieldsOfView.Take(widest));
        Assert.True(fieldsOfView[widest] > 70.0f);
        Assert.Contains(65.0f, fieldsOfView.Skip(widest));
        Assert.Equal(60.0f, fieldsOfView.Last());
    }

    //-----------------------------------------------------------------------------------
    // The rules

    [Fact]
    public void TutorialCannotBePaused()
    {
        using var game = new Game();
        game.Do(Launch, "wait 1.5", "app-pause", "call HUD.OnPauseButtonPressed");
        Assert.Empty(game.Shown("PauseMenu"));
        Assert.DoesNotContain("PauseAll", game.Printed());
    }

    [Fact]
    public void HeadstartStartsOnItsChunkInTheVehicleOnce()
    {
        using var game = new Game();
        game.Do("key T", "key I", "call TitleScreen.LaunchCostumeSelect", "call CostumeSelect.LaunchVehicleSelect",
                "call Builder.PurchaseHeadstart", "call Builder.LaunchGame");
        GameEndlessRunner runner = game.Active<GameEndlessRunner>();
        Assert.Equal("0_Headstart(Clone)", runner.track.trackPieces[0].chunk.name);
        Assert.True(runner.player.IsUsingPowerUp(PowerUpType.Vehicle));
        Assert.Contains("audio: Play Batmobile_Start", game.Printed());

        game.Do("call HUD.OnPauseButtonPressed", "call PauseMenu.RestartButtonPressed");
        Assert.Equal("1_Cruise(Clone)", runner.track.trackPieces[0].chunk.name);
        Assert.False(runner.player.IsUsingPowerUp(PowerUpType.Vehicle));
    }

    [Fact]
    public void StoreUpgradeCompletesItsGoalAndAddsABatarang()
    {
        using var game = new Game();
        game.Do("key T", "key I", "call TitleScreen.LaunchStore", "call StoreItemUpgradeCharacter.UpgradeButtonPressed");
        // The purchase goal is further down the table than the three current ones.
        Assert.Contains("[GoalDatabase] complete: Purchase", game.Printed());
        game.Do("call StoreScreen.OnBackButtonPressed", Launch);
        Assert.Equal(4, game.Active<Player>().projectilesRemaining);
    }

    //-----------------------------------------------------------------------------------
    // The mended slips

    [Fact]
    public void AnyPowerupGoalsCountPowerupsButNeverStuds()
    {
        using var game = new Game().Do("key T");
        // A table of two any-powerup goals: one for a single run, one over all runs.
        GoalDatabase goals = game.Active<GoalDatabase>();
        goals.databaseCSV = new TextAsset("one, collect_single_run, any_powerup, 1, 100, 0\nall, collect, any_powerup, 1, 100, 0");
        goals.Awake();
        game.Do(Launch, "wait 2");
        Assert.True(goals.goalData["one"].collectAnyPowerup);
        Assert.DoesNotContain("complete: Collect", game.Printed());

        // The shield in the clear lane completes both.
        game.Do("swipe right", "wait 7");
        string printed = game.Printed();
        Assert.Contains("complete: CollectPickupSingleRun", printed);
        Assert.Contains("complete: CollectPickup ", printed);
        Assert.Equal(1, PlayerPrefs.GetInt("goal_all_int_value"));
    }

    [Fact]
    public void MetPurchaseGoalIsNotCompletedAgainAfterARestart()
    {
        using var game = new Game().Do("key I", "call TitleScreen.LaunchStore", "call StoreItemUpgradeCharacter.UpgradeButtonPressed");
        Assert.Contains("complete: Purchase", game.Printed());
        int coins = PlayerSaveData.GetCurrency(PlayerSaveData.CurrencyType.Coins);
        using var again = new Game(saveFile: game.saveFile);
        Assert.DoesNotContain("complete: Purchase", again.Printed());
        Assert.Equal(coins, PlayerSaveData.GetCurrency(PlayerSaveData.CurrencyType.Coins));
    }

    [Fact]
    public void TrackUsesEveryKitAndChunkAndGoesThroughTheAreaOrderBossAfterBoss()
    {
        using var game = RoundWithoutTutorial();
        GameEndlessRunner runner = game.Active<GameEndlessRunner>();
        Track track = runner.track;
        track.debugDontSpawnObstacles = true;
        game.Do("swipe right");
        // The last of the chunks' two kits is chosen too.
        Assert.Contains(track.trackPieces, piece => piece.kit.name.StartsWith("Kit_Arches"));

        // Two bosses of the round beaten, the runner told as each boss tells it.
        var areas = new List<TrackArea> { track.CurrentArea() };
        for (int boss = 0; boss < 2; ++boss)
        {
            for (int i = 0; i < 600 && runner.currentBoss == null; ++i)
            {
                game.Do("wait 0.1");
            }
            game.Do("call GameEndlessRunner.OnBossDefeated", "call GameEndlessRunner.OnBossDestroyed true", "wait 4");
            areas.Add(track.CurrentArea());
            if (boss == 0)
            {
                // Medium picks its chunks at random: its last one comes up.
                Assert.Contains(track.trackPieces, piece => piece.chunk.name == "Obstacles_Grapple(Clone)");
            }
        }
        // Entries 0, 1 and 2 of the order the launch drew for this seed, no area twice in a row.
        Assert.Equal(new[] { TrackArea.Arkham, TrackArea.Batcave, TrackArea.Rooftops }, areas);
        // Every kit given back is pooled under the prefab it was taken for.
        Transform pool = game.Active<TrackKitPool>().transform;
        Assert.NotEqual(0, pool.childCount);
        foreach (Transform holder in pool)
        {
            Assert.All(holder.Cast<Transform>(), kit => Assert.Equal(holder.name.Replace("TrackKitPool_", "") + "(Clone)", kit.name));
        }
    }
}
