using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The power-ups of a round: shield, vehicle, invincibility, grapple beam and area
/// transition, each started as the game starts it; then the rules of the player's set of
/// power-ups. Outside the tutorial a round runs two cruise chunks, then Easy chunks: in the
/// middle lane obstacles at 14, 24 and 34 m, in the clear right lane a shield at 19 m, and a
/// grapple point above 24 m that lands at 38 m.
/// </summary>
public class PowerUpTests
{
    /// <summary>
    /// A round of a player who has seen the tutorial, with more save keys as "key value".
    /// </summary>
    static Game Round(params string[] save)
    {
        string file = Path.Combine(Path.GetTempPath(), "powerup-test-" + Guid.NewGuid().ToString("N") + ".save");
        File.WriteAllLines(file, save.Append("save_tutorial_displayed 1").Select(line =>
        {
            string[] pair = line.Split(' ');
            return (int.TryParse(pair[1], out _) ? "int\t" : "string\t") + pair[0] + "\t" + pair[1];
        }));
        return new Game(saveFile: file).Do("call TitleScreen.LaunchGame");
    }

    /// <summary>
    /// Save keys of a player of the first character who drives these parts.
    /// </summary>
    static List<string> Driving(params string[] parts)
    {
        var save = new List<string> { "save_initialised 1", "save_current_character batman" };
        foreach (string part in parts)
        {
            save.Add("save_equipped_" + char.ToUpper(part[0]) + part.Substring(1, part.IndexOf('_') - 1) + " " + part);
        }
        return save;
    }

    /// <summary>
    /// Runs frames until the condition holds, at most the given seconds; returns the seconds run.
    /// </summary>
    static float Until(Game game, Func<bool> condition, float seconds = 15.0f)
    {
        int frames = 0;
        while (!condition())
        {
            Assert.True(++frames <= seconds * 30.0f, "timed out");
            game.host.Frames(1);
        }
        return frames / 30.0f;
    }

    /// <summary>
    /// The pixel a world point is seen at through the follow camera.
    /// </summary>
    static string TouchOn(Player player, Vector3 point)
    {
        CameraTransform camera = player.movement.followCameraController.cameraTransform;
        Vector3 offset = point - camera.position;
        float depth = Vector3.Dot(offset, camera.forward);
        float halfHeight = Mathf.Sin(camera.fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
        float halfWidth = halfHeight * Screen.width / Screen.height;
        float x = (Vector3.Dot(offset, camera.right) / depth / halfWidth + 1.0f) * Screen.width / 2.0f;
        float y = (Vector3.Dot(offset, camera.up) / depth / halfHeight + 1.0f) * Screen.height / 2.0f;
        return "touch " + Mathf.RoundToInt(x) + " " + Mathf.RoundToInt(y);
    }

    static bool InEasyChunkPast(Player player, float distance)
    {
        return player.currentKit.chunk.name == "Obstacles(Clone)" && player.kitDistance > distance;
    }

    //-----------------------------------------------------------------------------------
    // The power-ups

    [Fact]
    public void ShieldPickupGuardsTheCharacterForItsUpgradedDuration()
    {
        // Two upgrades: 4 + 2 seconds.
        using var game = Round("save_character_upgrade_Shield 2");
        Player player = game.Active<Player>();
        game.Do("swipe right");
        Until(game, () => player.IsUsingPowerUp(PowerUpType.Shield));
        Assert.Contains("audio: Play Powerup_Shield_Loop", game.Printed());
        Transform effect = player.character.transform.Find("PFX_Shield(Clone)");
        GameObject ending = effect.Find("PFX_Shield_Timer").gameObject;
        Assert.True(effect.gameObject.activeInHierarchy);
        Assert.False(ending.activeSelf);

        // Into the obstacles' lane: the slide, destructible and jump obstacles hit in vain.
        game.Do("swipe left", "wait 2.5");
        Assert.Equal(TrackLane.Middle, player.lane);
        Assert.True(player.alive);
        Assert.True(ending.activeSelf);
        Assert.True(ending.GetComponent<ParticleSystem>().isPlaying);

        // 3.2 seconds went by in the swipe and the wait.
        float left = Until(game, () => !player.IsUsingPowerUp(PowerUpType.Shield));
        Assert.InRange(left + 3.2f, 5.9f, 6.1f);
        Assert.Contains("audio: Play Powerup_Shield_End", game.Printed());
        Assert.Equal(player.transform, effect.parent);
        Assert.False(effect.gameObject.activeSelf);
        game.Do("wait 1");
        Assert.False(player.alive);
    }

    [Fact]
    public void VehicleButtonDrivesTheVehicleOfTheEquippedParts()
    {
        // Parts of four sets: the open vehicle goal is met as the ride starts.
        List<string> save = Driving("chassis_catwomanbike", "hood_batcycle", "weapon_battank", "wheel_batmobile");
        foreach (string row in Resources.Load<TextAsset>("Goals").text.Split('\n').Where(row => row.StartsWith("goal_")))
        {
            string id = row.Split(',')[0];
            if (id == "goal_vehicle_multi")
            {
                break;
            }
            save.Add("goal_" + id + "_completed 1");
        }
        using var game = Round(save.ToArray());
        Player player = game.Active<Player>();
        float roundSpeed = player.endlessRunner.track.CurrentDifficultySpeed();
        game.Printed();

        game.Do("call HUD.OnVehicleButtonPressed");
        string printed = game.Printed();
        Assert.Contains("audio: Play Batmobile_Start", printed);
        Assert.Contains("[GoalDatabase] complete: VehicleMulti", printed);
        Assert.False(player.character.gameObject.activeSelf);
        Transform chassis = player.vehicle.chassisInstance.transform;
        Assert.True(chassis.gameObject.activeInHierarchy);
        Assert.Equal("chassis_catwomanbike", chassis.name);
        Assert.Equal("hood_batcycle", chassis.Find("LOCATOR_Hood").GetChild(0).name);
        Assert.Equal("weapon_battank", chassis.Find("LOCATOR_Weapon").GetChild(0).name);
        Assert.Equal("wheel_batmobile", chassis.Find("LOCATOR_Wheel_RearLeft").GetChild(0).name);

        // Half way up its one-second ramp, then 2 + 0.25 x (2 + 1 + 0 + 2) times the round's speed.
        Assert.InRange(player.speed, roundSpeed * 1.5f, roundSpeed * 2.5f);
        game.Do("wait 1");
        Assert.Equal(roundSpeed * 3.25f, player.speed, 3);

        game.Do("swipe left");
        Assert.Equal("Boost_Left", player.vehicle.chassisAnimator.currentState);
        game.Do("swipe right");
        Assert.Equal("Boost_Right", player.vehicle.chassisAnimator.currentState);
    }

    [Fact]
    public void VehicleEndsAfterAsManyHitsAsItsHealth()
    {
        // Health 2 + 0 + 0 + 0: the second obstacle ends the ride, each hit flashing a moment.
        using var game = Round(Driving("chassis_catwomanbike", "hood_catwomanbike", "weapon_catwomanbike", "wheel_catwomanbike").ToArray());
        Player player = game.Active<Player>();
        game.Do("call HUD.OnVehicleButtonPressed");
        Until(game, () => player.IsUsingPowerUp(PowerUpType.Invincibility));
        Assert.True(player.IsUsingPowerUp(PowerUpType.Vehicle));
        Until(game, () => !player.IsUsingPowerUp(PowerUpType.Vehicle));
        Assert.Contains("audio: Play Batmobile_Stop", game.Printed());
        Assert.True(player.alive);
        Assert.True(player.IsUsingPowerUp(PowerUpType.Invincibility));
        Assert.True(player.character.gameObject.activeSelf);
        Assert.False(player.vehicle.chassisInstance.activeSelf);
    }

    [Fact]
    public void ReviveFlashesTheCharacterUnhurtForItsDuration()
    {
        using var game = Round();
        Player player = game.Active<Player>();
        Until(game, () => !player.alive);
        game.Do("wait 2");
        for (int i = 0; i < 6; ++i)
        {
            game.host.Tap(540.0f, 960.0f);
        }
        Until(game, () => player.IsUsingPowerUp(PowerUpType.Invincibility));

        // Revived on the jump obstacle: the slide and destructible ones behind it pass harmlessly.
        GameObject mesh = player.character.meshNode;
        var shown = new List<bool>();
        float flashing = Until(game, () =>
        {
            shown.Add(mesh.activeSelf);
            return !player.IsUsingPowerUp(PowerUpType.Invincibility);
        });
        Assert.InRange(flashing, 2.95f, 3.05f);
        Assert.Equal(14, shown.Zip(shown.Skip(1), (a, b) => a != b).Count(change => change));
        Assert.True(player.alive);
        Assert.True(mesh.activeSelf);

        // Then the next jump obstacle hits.
        game.Do("wait 1");
        Assert.False(player.alive);
    }

    [Fact]
    public void TapOnGrapplePointSwingsThePlayerOverTheObstaclesToItsLanding()
    {
        using var game = Round();
        Player player = game.Active<Player>();
        Until(game, () => InEasyChunkPast(player, 6.0f));
        TrackChunk_New chunk = player.currentKit.chunk;
        TrackObjectGrappleBeamPoint point = chunk.GetComponentInChildren<TrackObjectGrappleBeamPoint>();
        game.Do(TouchOn(player, point.transform.position));
        Assert.Contains("audio: Play Grapple_Fire", game.Printed());

        // The rope runs from the gun in the player's hand to the point over the player's lane.
        MeshFilter rope = Host.ActiveComponents().OfType<MeshFilter>().Single(filter => filter.name == "grapple_rope");
        Transform gun = player.transform.Find("LOCATOR_Weapon").GetChild(0);
        Vector3[] vertices = rope.mesh.vertices;
        Assert.Equal(0.25f, Vector3.Distance(gun.position, vertices[0]), 3);
        Assert.Equal(0.25f, Vector3.Distance(point.AttachmentPointWorldSpace(player.lane), vertices[4]), 3);

        float highest = 0.0f;
        Until(game, () =>
        {
            highest = Mathf.Max(highest, player.movement.position.y);
            return !player.IsUsingPowerUp(PowerUpType.GrappleBeam);
        });
        Assert.InRange(highest, 6.0f, 9.0f);
        Assert.True(player.alive);
        Assert.Same(chunk, player.currentKit.chunk);
        float landing = -point.destinationVolume.transform.localPosition.z;
        Assert.InRange(player.kitDistance, landing - 1.0f, landing + 1.5f);
        Assert.False(rope.gameObject.activeSelf);
        Assert.Equal("Run", player.character.animator.currentState);
    }

    [Fact]
    public void TutorialHighlightsTheGrapplePointUntilTheSwing()
    {
        using var game = new Game();
        game.Do("call TitleScreen.LaunchGame", "wait 1.5", "swipe left", "wait 4", "swipe right", "wait 4", "swipe up", "wait 4",
                "swipe down", "wait 3", "touch 540 960", "touch 540 960", "touch 540 960", "wait 3");
        Assert.Empty(game.Shown("GrapplePoint"));
        game.Do("touch 540 960");
        Assert.Equal("Round/GameUI/HUD/GrapplePoint/Highlight/Label: Tap the grapple point", game.Shown("GrapplePoint"));
        game.Do("touch 540 960");
        Assert.Empty(game.Shown("GrapplePoint"));
        Assert.True(game.Active<Player>().IsUsingPowerUp(PowerUpType.GrappleBeam));
    }

    [Fact]
    public void AreaTransitionPlaysTheCutsceneThenRunsTheNextArea()
    {
        using var game = Round();
        Player player = game.Active<Player>();
        GameEndlessRunner runner = player.endlessRunner;
        TrackArea firstArea = runner.track.CurrentArea();
        // The debug menu's boss skip starts the transition as a beaten boss does (BossTests beats one).
        game.Do("call HUD.OnVehicleButtonPressed", "call DebugMenu.SkipToBoss 2");
        Assert.Contains("audio: Play Transition", game.Printed());
        Assert.Empty(game.Shown("HUD"));

        // Under the cutscene's node: the track, the camera and the ride are put away.
        Until(game, () => player.transform.parent.name == "CutsceneBackground(Clone)", 1.0f);
        Assert.False(runner.track.gameObject.activeSelf);
        Assert.False(runner.followCamera.gameObject.activeSelf);
        Assert.Equal(9, player.gameObject.layer);
        Assert.False(player.IsUsingPowerUp(PowerUpType.Vehicle));
        Assert.True(player.character.gameObject.activeSelf);
        game.Do("swipe left");
        Assert.Equal(TrackLane.Middle, player.lane);

        float cutscene = Until(game, () => player.transform.parent == runner.transform, 5.0f);
        Assert.InRange(cutscene, 2.0f, 3.5f);
        Assert.Equal(0, player.gameObject.layer);
        Assert.False(player.IsUsingPowerUp(PowerUpType.AreaTransition));
        Assert.NotEqual(firstArea, runner.track.CurrentArea());
        Assert.All(runner.track.trackPieces, piece => Assert.EndsWith("_" + runner.track.CurrentArea() + "(Clone)", piece.kit.name));
        game.Do("wait 1");
        Assert.Contains("HUD/Distance", game.Shown("HUD"));
        Assert.True(runner.followCamera.gameObject.activeSelf);
    }

    //-----------------------------------------------------------------------------------
    // The rules

    [Fact]
    public void PowerUpsStartOnlyWhereBothSidesAllowIt()
    {
        // The tutorial keeps the shield out.
        using (var game = new Game().Do("call TitleScreen.LaunchGame"))
        {
            Player player = game.Active<Player>();
            player.StartPowerUp(PowerUpType.Shield);
            Assert.False(player.IsUsingPowerUp(PowerUpType.Shield));
            Assert.True(player.IsUsingPowerUp(PowerUpType.Tutorial));
        }

        // The shield keeps the tutorial out, and lets its four in; stopping one leaves the others.
        using (var game = Round())
        {
            Player player = game.Active<Player>();
            player.StartPowerUp(PowerUpType.Shield);
            player.StartPowerUp(PowerUpType.Tutorial);
            Assert.False(player.IsUsingPowerUp(PowerUpType.Tutorial));
            Assert.Empty(game.Shown("TutorialScreens"));
            player.StartPowerUp(PowerUpType.Vehicle);
            player.StartPowerUp(PowerUpType.Invincibility);
            Assert.True(player.IsUsingPowerUp(PowerUpType.Vehicle));
            Assert.True(player.IsUsingPowerUp(PowerUpType.Invincibility));
            player.StopPowerUp(PowerUpType.Shield);
            Assert.False(player.IsUsingPowerUp(PowerUpType.Shield));
            Assert.True(player.IsUsingPowerUp(PowerUpType.Vehicle));

            // A restart stops them all; the shield's effect is back on the player, not lost with the
        // old character.
            game.Do("call HUD.OnPauseButtonPressed", "call PauseMenu.RestartButtonPressed");
            Assert.DoesNotContain(player.GetComponents<PowerUp>(), powerUp => powerUp.isActive);
            Assert.False(player.transform.Find("PFX_Shield(Clone)").gameObject.activeSelf);
        }
    }

    [Fact]
    public void SpeedIsTheRoundSpeedTimesEveryRunningMultiplier()
    {
        using var game = Round();
        Player player = game.Active<Player>();
        PowerUp vehicle = player.GetPowerUp(PowerUpType.Vehicle);
        PowerUp grapple = player.GetPowerUp(PowerUpType.GrappleBeam);
        float roundSpeed = player.endlessRunner.track.CurrentDifficultySpeed();
        game.Do("call HUD.OnVehicleButtonPressed", "wait 1");
        Until(game, () => InEasyChunkPast(player, 2.0f));
        game.Do(TouchOn(player, player.currentKit.chunk.GetComponentInChildren<TrackObjectGrappleBeamPoint>().transform.position));

        // The launch holds the ride still; the pull runs at twice the ride's speed.
        Assert.True(player.IsUsingPowerUp(PowerUpType.Vehicle));
        Assert.Equal(0.0f, player.speed);
        Until(game, () => grapple.speedMultiplier == 2.0f, 3.0f);
        game.host.Frames(1);
        Assert.Equal(2.75f, vehicle.speedMultiplier);
        Assert.Equal(roundSpeed * 2.75f * 2.0f, player.speed, 3);
    }
}
