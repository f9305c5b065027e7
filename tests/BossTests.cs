/*
 * Drives whole game rounds through the Round helper, which writes a temporary save, starts the
 * game through its title and costume menus, and advances time frame by frame while turning the
 * boss animator's triggers into animation-event calls. Hunt and Beat play a fight on their own:
 * they tap when the boss can be hit, and dodge and then strike the Penguin's charging minions. The
 * tests check printed output, the HUD as shown, live components and the save file. Every Round
 * must be disposed, because Dispose restores Console.Error and fails the test if anything was
 * written to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The boss fights of a round: natural progression, fighting, defeat, continue and pause, the
/// debug skip; then the rules they rest on, and the mended slips, each through the fight it
/// broke.
/// </summary>
public class BossTests
{
    /// <summary>
    /// The animation events of the clip each boss trigger starts, the attack clips' throws first
    /// (the Joker's attack clip is played as a state).
    /// </summary>
    static readonly Dictionary<string, string[]> Clips = new Dictionary<string, string[]>
    {
        { "BossHarley Attack", new[] { "Attack" } },
        { "BossHarley Intro", new[] { "AnimEnd" } },
        { "BossHarley Hit", new[] { "HitAnimationComplete" } },
        { "BossIvy Attack", new[] { "SeedsThrown", "AnimEnd" } },
        { "BossIvy Intro", new[] { "AnimEnd" } },
        { "BossIvy Hit", new[] { "AnimEnd" } },
        { "BossJoker Attack", new[] { "ThrowBomb1", "ThrowBomb2", "ThrowBomb3", "AttackAnimationComplete" } },
        { "BossJoker Hit", new[] { "HitAnimationComplete" } },
        { "BossJoker Defeated", new[] { "DeathAnimationStartFall" } },
        { "BossPenguin Attack", new[] { "ThrowObject", "ThrowAnimationComplete" } },
    };

    /// <summary>
    /// These are the events from Clips that launch a projectile. PlayClips drops them while throws
    /// is false, except for the Penguin, so an attack clip still ends (AnimEnd,
    /// AttackAnimationComplete) without anything being thrown.
    /// </summary>
    static readonly string[] Throws = { "Attack", "SeedsThrown", "ThrowBomb1", "ThrowBomb2", "ThrowBomb3" };

    /// <summary>
    /// A round after the tutorial (the debug key T), started as a user does; save ints as
    /// "key value". Frames run as the engine plays the boss's clips: the clip each trigger
    /// starts sends its animation events at once (with throws off, the attack clips throw
    /// nothing: a boss that never hits).
    /// </summary>
    sealed class Round : IDisposable
    {
        public readonly Game game;
        public readonly GameEndlessRunner runner;
        /// <summary>
        /// PlayClips reads this on every frame, so a test can switch it partway through a fight, as
        /// the Joker test does.
        /// </summary>
        public bool throws = true;
        /// <summary>
        /// Collects whatever the game writes to Console.Error while the round lives; Dispose
        /// requires it to be empty.
        /// </summary>
        readonly StringWriter errors = new StringWriter();
        readonly TextWriter console = Console.Error;
        /// <summary>
        /// Holds the Time.time at which Hunt first saw each minion's Attack trigger. Entries are
        /// never removed; destroyed minions are skipped by the null check in Hunt.
        /// </summary>
        readonly Dictionary<BossPenguinMinion, float> minionAttacks = new Dictionary<BossPenguinMinion, float>();

        public Round(params string[] save)
        {
            // A fresh file in the temp folder for each round, so no round reads another round's
            // save.
            string file = Path.Combine(Path.GetTempPath(), "boss-test-" + Guid.NewGuid().ToString("N") + ".save");
            // Each "key value" line is written as int, key and value separated by tabs; for
            // example "goal_x_completed 1" becomes int, goal_x_completed, 1. Every space is
            // replaced, so a key must not contain one.
            File.WriteAllLines(file, save.Select(line => "int\t" + line.Replace(' ', '\t')));
            // Redirected before the Game exists, so exceptions logged during start-up also land in
            // errors.
            Console.SetError(errors);
            game = new Game(saveFile: file);
            // The debug key T comes first, then the run goes from the title screen to costume
            // select to the game, with a wait after each step.
            game.Do("key T", "call TitleScreen.LaunchCostumeSelect", "wait 1", "call CostumeSelect.LaunchGame", "wait 1");
            runner = game.Active<GameEndlessRunner>();
        }

        /// <summary>
        /// Save lines that complete every goal of the table before this one, so it is current.
        /// </summary>
        public static string[] GoalsBefore(string id)
        {
            // Skips rows that start with # or have no comma. The first field of each remaining row
            // is a goal id, taken in table order up to but not including id. If id is absent,
            // every goal in the table is returned as completed.
            return File.ReadLines(Path.Combine(EngineHost.resourcesFolder, "Goals.csv"))
                .Where(line => !line.StartsWith("#") && line.Contains(','))
                .Select(line => line.Split(',')[0].Trim()).TakeWhile(goal => goal != id)
                .Select(goal => "goal_" + goal + "_completed 1").ToArray();
        }

        public Player player { get { return runner.player; } }
        public GameObject boss { get { return runner.currentBoss; } }
        public BossInterface Boss() { return boss.GetComponent<BossInterface>(); }
        public string Printed() { return game.Printed(); }

        /// <summary>
        /// Checks the condition before each frame and once more after the last, running at most
        /// seconds * 30 frames: 0.1 gives three frames and 5.0 gives 150. PlayClips follows every
        /// frame, so the events of a clip are sent right after the frame that triggered it.
        /// </summary>
        public bool Until(Func<bool> condition, float seconds)
        {
            for (int frame = 0; frame < seconds * 30.0f; ++frame)
            {
                if (condition())
                {
                    return true;
                }
                game.host.Frames(1);
                PlayClips();
            }
            return condition();
        }

        public void Play(float seconds)
        {
            Until(() => false, seconds);
        }

        /// <summary>
        /// The triggers are taken and cleared every frame, so each clip's events play once;
        /// anything that looks at the boss animator's triggers after a frame finds them gone.
        /// </summary>
        void PlayClips()
        {
            if (boss == null)
            {
                return;
            }
            Animator animator = boss.GetComponentInChildren<Animator>();
            List<string> clips = new List<string>(animator.triggers);
            animator.triggers.Clear();
            // The Joker's attack runs as a state rather than a trigger. It is queued as the clip
            // "Attack", and the state is reset to Idle so the next frame does not play it again.
            if (animator.currentState == "Attack")
            {
                clips.Add("Attack");
                animator.Play("Idle");
            }
            // Instances carry "(Clone)" in their names; the bare prefab name is the key into Clips
            // and the prefix of the responder's name.
            string name = boss.name.Replace("(Clone)", "");
            foreach (string clip in clips.Where(c => Clips.ContainsKey(name + " " + c)))
            {
                // Sends the events in the order Clips lists them, each as a host call to
                // <name>AnimationResponder.<event>. Triggers with no entry in Clips send nothing.
                foreach (string animationEvent in Clips[name + " " + clip].Where(e => throws || name == "BossPenguin" || !Throws.Contains(e)))
                {
                    game.host.Call(name + "AnimationResponder." + animationEvent);
                }
            }
        }

        public void SkipTo(int boss)
        {
            // Fails the test unless a boss is present within 10 s.
            game.Do("call DebugMenu.SkipToBoss " + boss);
            Assert.True(Until(() => this.boss != null, 10.0f));
        }

        public void Tap()
        {
            // The centre of the stub screen, which is 1080 by 1920 pixels.
            game.host.Tap(540.0f, 960.0f);
        }

        public void MoveTo(int lane)
        {
            // Sends one swipe per pass with no frame in between, so each swipe must change
            // player.lane immediately and lane must be reachable by swipes alone.
            while ((int)player.lane != lane)
            {
                game.host.Swipe((int)player.lane > lane ? "left" : "right");
            }
        }

        /// <summary>
        /// Taps whenever the boss can be hit, and beats the Penguin's minions: out of the lane of
        /// one that attacks, then into it with a batarang as it retreats.
        /// </summary>
        public bool Beat(float seconds = 120.0f)
        {
            return Until(() => { Hunt(); return boss == null; }, seconds);
        }

        public void Hunt()
        {
            // Does nothing when there is no boss or the player is dead, so a loop that calls it
            // then just runs frames.
            if (boss == null || !player.alive)
            {
                return;
            }
            // Hitting the boss comes before dodging: a hittable boss is tapped even while a minion
            // charges.
            if (Boss().CanBeAttacked((int)player.lane))
            {
                Tap();
                return;
            }
            foreach (BossPenguinMinion minion in Host.ActiveComponents().OfType<BossPenguinMinion>().ToList())
            {
                // Remove both tests for the trigger and consumes it, so the start of a charge is
                // timed only once, by the first Hunt that sees it.
                if (minion.artContainer.GetComponent<Animator>().triggers.Remove("Attack"))
                {
                    minionAttacks[minion] = Time.time;
                }
            }
            var attacks = minionAttacks.Where(a => a.Key != null && a.Key.IsAttacking()).ToList();
            // The 2.15 s span covers a minion advancing and then standing at the player. A minion
            // seen charging at t = 10 is dodged until t = 12.15 and chased after that.
            if (attacks.Any(a => Time.time - a.Value < 2.15f))
            {
                MoveTo(SafeLane());
                return;
            }
            // Only the first attacking minion is chased on each call: the player moves into its
            // lane and throws.
            foreach (var attack in attacks)
            {
                MoveTo(Lane(attack.Key));
                Tap();
                return;
            }
        }

        public static int Lane(TrackObject trackObject)
        {
            // The first lane the object occupies, or -1 when no lane in presentInLane is set.
            return Array.IndexOf(trackObject.presentInLane, true);
        }

        public IEnumerable<BossPenguinMinion> Charging()
        {
            return Host.ActiveComponents().OfType<BossPenguinMinion>().Where(m => m.IsAttacking());
        }

        /// <summary>
        /// The next minion to start a charge (its animator's Attack trigger).
        /// </summary>
        public BossPenguinMinion NextCharge()
        {
            BossPenguinMinion minion = null;
            Assert.True(Until(() =>
            {
                var minions = Host.ActiveComponents().OfType<BossPenguinMinion>().ToList();
                minion = minions.FirstOrDefault(m => m.artContainer.GetComponent<Animator>().triggers.Contains("Attack"));
                // All minions' triggers are cleared after each look, so a charge already under way
                // is not reported again; only one that started since the last frame is.
                minions.ForEach(m => m.artContainer.GetComponent<Animator>().triggers.Clear());
                return minion != null;
            }, 15.0f));
            return minion;
        }

        /// <summary>
        /// The player's lane, or the first one, when no minion charges down it.
        /// </summary>
        public int SafeLane()
        {
            // The candidates are the player's lane first, then lanes 0, 1 and 2. With the player
            // in lane 1 and a minion charging there, the result is 0. First throws if minions
            // charge down all three lanes.
            return Enumerable.Range(0, 3).Prepend((int)player.lane).First(lane => !Charging().Any(m => Lane(m) == lane));
        }

        /// <summary>
        /// Nothing the game ran threw (the engine logs such exceptions).
        /// </summary>
        public void Dispose()
        {
            // The game is disposed before Console.Error is restored, so errors raised while
            // shutting it down are checked too. The assertion fails the test even when its body
            // passed.
            game.Dispose();
            Console.SetError(console);
            Assert.Equal("", errors.ToString());
        }
    }

    //-----------------------------------------------------------------------------------
    // The jobs

    [Fact]
    public void BossChunkBringsTheFirstBossOfTheOrder()
    {
        using var round = new Round();
        round.game.Do("swipe right");
        // No debug skip here: after one swipe right, the run itself must reach the first boss
        // within 45 s.
        Assert.True(round.Until(() => round.boss != null, 45.0f));
        round.Play(0.1f);

        Assert.Equal(BossDatabase.Type.MrFreeze, round.runner.currentBossType);
        Assert.NotNull(round.boss.GetComponent<BossPenguin>());
        Assert.Contains("HUD/BossHealthBar/Health: 100%", round.game.Shown("HUD"));
        // During a fight, the vehicle button must not start the vehicle power-up.
        round.game.Do("call HUD.OnVehicleButtonPressed");
        Assert.False(round.player.IsUsingPowerUp(PowerUpType.Vehicle));
    }

    [Fact]
    public void TapThrowsABatarangWhenTheBossCanBeAttacked()
    {
        using var round = new Round();
        // With throws off the boss never throws, so the player cannot die while waiting for an
        // opening.
        round.throws = false;
        round.SkipTo(4);
        round.Play(1.0f);
        round.Printed();
        round.Tap();
        // Just after the boss arrives it cannot yet be attacked, and a tap then throws no
        // batarang.
        Assert.DoesNotContain("Batarang_Throw", round.Printed());

        // Lane 1 is the middle lane; the player has not moved, so the tap is thrown from there.
        Assert.True(round.Until(() => round.Boss().CanBeAttacked(1), 15.0f));
        round.Tap();
        round.Play(1.0f);
        string printed = round.Printed();
        Assert.Contains("audio: Play Batarang_Throw", printed);
        Assert.Contains("audio: Play Ivy_Pain", printed);
        Assert.Contains("HUD/BossHealthBar/Health: 67%", round.game.Shown("HUD"));
        // The health bar's animator is not the boss's, so PlayClips leaves its triggers in place.
        Assert.Contains("Hit", round.runner.hud.bossHealthAnimator.triggers);
    }

    [Fact]
    public void DefeatLeadsToTheNextAreaAndTellsTheGoals()
    {
        // Every goal before goal_freeze_1 is saved as completed, so that goal is the current one
        // when the boss dies.
        using var round = new Round(Round.GoalsBefore("goal_freeze_1"));
        round.SkipTo(0);
        round.Printed();
        // Health reaches zero before the boss object is removed; the checks that follow rely on
        // that gap.
        Assert.True(round.Until(() => { round.Hunt(); return round.Boss().CurrentHealthPercentage() == 0.0f; }, 90.0f));
        round.Play(0.1f);
        Assert.DoesNotContain("BossHealthBar", round.game.Shown("HUD"));
        string printed = round.Printed();
        // While the beaten boss is still present, no transition has started.
        Assert.DoesNotContain("Transition", printed);

        Assert.True(round.Until(() => round.boss == null, 5.0f));
        round.Play(8.0f);
        printed = round.Printed();
        // (.|\n)* spans line breaks, so the transition sound only has to come somewhere before the
        // goal completion.
        Assert.Matches("audio: Play Transition(.|\n)*complete: DestroyBoss", printed);
        // The track is rebuilt for the area after the arena, without a boss.
        Assert.True(round.runner.track.currentDifficultyIndex > 4);
        Assert.Null(round.boss);
    }

    [Fact]
    public void DeathInAFightHidesTheBossForDJModeReviveRebuildsItAndPausePausesIt()
    {
        using var round = new Round();
        round.game.Do("swipe right");
        Assert.True(round.Until(() => round.boss != null, 45.0f));
        GameObject first = round.boss;
        // In the right lane until the minion there charges.
        Assert.True(round.Until(() => !round.player.alive, 30.0f));
        Assert.True(round.Until(() => round.game.Shown("DJMode") != "", 5.0f));
        // A hidden boss is moved to 100000 on every axis rather than destroyed.
        Assert.Equal(Vector3.one * 100000.0f, first.transform.position);

        // Six taps in DJ mode, followed by 2 s, bring the player back.
        for (int i = 0; i < 6; ++i)
        {
            round.game.Do("call DJMode.Tap");
        }
        round.Play(2.0f);
        // The revived fight has a new boss object of the same type at full health.
        Assert.True(first == null && round.boss != null);
        Assert.Equal(BossDatabase.Type.MrFreeze, round.runner.currentBossType);
        Assert.Contains("HUD/BossHealthBar/Health: 100%", round.game.Shown("HUD"));

        Animator animator = round.boss.GetComponentInChildren<Animator>();
        round.game.Do("call HUD.OnPauseButtonPressed");
        Assert.Equal(0.0f, animator.speed);
        round.game.Do("call PauseMenu.ResumeButtonPressed");
        Assert.Equal(1.0f, animator.speed);
    }

    [Fact]
    public void DebugSkipToBossRunsTheTransitionToTheBossChunk()
    {
        using var round = new Round();
        round.Printed();
        round.SkipTo(3);
        round.Play(0.1f);
        Assert.Contains("audio: Play Transition", round.Printed());
        Assert.Equal(BossDatabase.Type.Joker, round.runner.currentBossType);
        Assert.NotNull(round.boss.GetComponent<BossJoker>());
        // The track is rebuilt with the boss start chunk as its first piece.
        Assert.Equal("Boss_Start(Clone)", round.runner.track.trackPieces[0].chunk.name);
        Assert.Contains("HUD/BossHealthBar/Health: 100%", round.game.Shown("HUD"));
    }

    //-----------------------------------------------------------------------------------
    // The rules the jobs rest on

    [Fact]
    public void BossOrderGoesOnWithRisingDifficulty()
    {
        using var round = new Round();
        // The track's debug switch: no obstacles between the bosses.
        round.runner.track.debugDontSpawnObstacles = true;
        round.throws = false;
        // Starting from the Joker at index 3, this checks the order that follows him: Poison Ivy,
        // then the Penguin.
        round.SkipTo(3);
        Assert.True(round.Beat());

        Assert.True(round.Until(() => round.boss != null, 60.0f));
        Assert.Equal(BossDatabase.Type.PoisonIvy, round.runner.currentBossType);
        // At difficulty 1 her wind-up plays at 1.5 s between attacks over 2 s at difficulty 0.
        Animator animator = round.boss.GetComponentInChildren<Animator>();
        // The speed is set after the boss arrives, so the test waits for it to drop below 1 before
        // reading it.
        Assert.True(round.Until(() => animator.speed < 1.0f, 5.0f));
        Assert.Equal(0.75f, animator.speed);
        Assert.True(round.Beat());

        Assert.True(round.Until(() => round.boss != null, 60.0f));
        Assert.Equal(BossDatabase.Type.Penguin, round.runner.currentBossType);
        Assert.True(round.Until(() => { round.Hunt(); return round.Boss().CurrentHealthPercentage() < 1.0f; }, 30.0f));
        // One minion of fourteen at difficulty 2.
        round.Play(0.1f);
        // 13 of 14 is 92.9%, which the HUD shows as 93%.
        Assert.Contains("HUD/BossHealthBar/Health: 93%", round.game.Shown("HUD"));
    }

    [Fact]
    public void BeatingTheBossInHarleysPlaceOfTheOrderMakesTheOrderRandom()
    {
        using var round = new Round();
        round.runner.track.debugDontSpawnObstacles = true;
        round.throws = false;
        // The Joker beaten first and fifth, the three between told to the runner as a boss tells
        // it: a skip and a defeat each move on an area, and a round's order has eight.
        for (int boss = 0; boss < 5; ++boss)
        {
            // Read before every step: the flag must not be saved until the Joker is beaten a
            // second time.
            Assert.DoesNotContain("save_random_boss_order", File.ReadAllText(round.game.saveFile));
            // Steps 0 and 4 are real Joker fights; steps 1, 2 and 3 are only the defeat call.
            if (boss % 4 != 0)
            {
                round.game.Do("call GameEndlessRunner.OnBossDefeated");
                continue;
            }
            round.SkipTo(3);
            Assert.True(round.Beat());
            // Lets the transition after the defeat run out before the next step.
            round.Play(8.0f);
        }
        Assert.Contains("save_random_boss_order\t1", File.ReadAllText(round.game.saveFile));
    }

    /// <summary>
    /// The lane (0 left to 2 right) and the height at the player a Harley shot is aimed at.
    /// </summary>
    static (int lane, float height) Aim(Round round, BossHarleyProjectile shot)
    {
        Vector3 at = shot.transform.position;
        Vector3 direction = shot.transform.forward;
        // Follows the shot along its forward direction to where z is 0; direction.z must not be 0.
        Vector3 target = at - direction * (at.z / direction.z);
        // Lanes are 3.6 apart. A sum of target.x and the player's x of 3.6 gives lane 0, 0 gives
        // lane 1, and -3.6 gives lane 2.
        return (Mathf.RoundToInt(1.0f - (target.x + round.player.movement.position.x) / 3.6f), target.y);
    }

    static BossHarleyProjectile NextShot(Round round, List<BossHarleyProjectile> seen)
    {
        BossHarleyProjectile shot = null;
        Assert.True(round.Until(() => (shot = Host.ActiveComponents().OfType<BossHarleyProjectile>().FirstOrDefault(p => !seen.Contains(p))) != null, 15.0f));
        // Every shot in flight is marked as seen, so shots fired together are not taken one after
        // another.
        seen.AddRange(Host.ActiveComponents().OfType<BossHarleyProjectile>());
        // Puts the player in the shot's path, so it hits unless dodged.
        round.MoveTo(Aim(round, shot).lane);
        return shot;
    }

    [Fact]
    public void HarleysShotsKillUnlessDodgedOrShielded()
    {
        using var round = new Round();
        round.SkipTo(4);
        var seen = new List<BossHarleyProjectile>();

        BossHarleyProjectile shot = NextShot(round, seen);
        // Waits until the shot is close, with z above -4, before reacting.
        Assert.True(round.Until(() => shot.transform.position.z > -4.0f, 5.0f));
        // A shot aimed below 1.5 is jumped over; any other is slid under.
        round.game.host.Swipe(Aim(round, shot).height < 1.5f ? "up" : "down");
        Assert.True(round.Until(() => shot == null, 5.0f));
        Assert.True(round.player.alive);

        shot = NextShot(round, seen);
        // The shield takes the second shot: it explodes and the player lives.
        round.game.Do("call Player.StartPowerUp Shield");
        round.Printed();
        Assert.True(round.Until(() => shot == null, 5.0f));
        Assert.True(round.player.alive);
        Assert.Contains("audio: Play Harley_Explo", round.Printed());

        // Waits for the shield to run out, so the third shot meets no protection.
        Assert.True(round.Until(() => !round.player.IsUsingPowerUp(PowerUpType.Shield), 15.0f));
        shot = NextShot(round, seen);
        Assert.True(round.Until(() => shot == null, 5.0f));
        Assert.False(round.player.alive);
        Assert.Contains("audio: Play Player_Death", round.Printed());
    }

    [Fact]
    public void IvysSeedsLandAsObstaclesAndHideForDJMode()
    {
        using var round = new Round();
        round.SkipTo(1);
        OnTrackPlatform seed = null;
        // Seeds are found by the name prefix "Ivy_" among the active OnTrackPlatforms.
        Assert.True(round.Until(() => (seed = Host.ActiveComponents().OfType<OnTrackPlatform>().FirstOrDefault(p => p.name.StartsWith("Ivy_"))) != null, 10.0f));
        Assert.Contains("audio: Play Ivy_Plant_Impact", round.Printed());
        // The landed seed is one of its chunk's track objects, which makes it an obstacle.
        Assert.Contains(seed, seed.trackChunk.trackObjects);

        // Run into it: the death during the fight hides the boss and its seeds (with a seed
        // landed, ToggleDJMode once went on without it).
        round.MoveTo(Round.Lane(seed));
        Assert.True(round.Until(() => !round.player.alive, 5.0f));
        Assert.True(round.Until(() => round.game.Shown("DJMode") != "", 5.0f));
        // The runner object itself is inactive while DJ mode is shown.
        Assert.False(round.runner.gameObject.activeSelf);
        Assert.DoesNotContain(Host.ActiveComponents(), c => c.name.StartsWith("Ivy_Target") || c.name.StartsWith("Ivy_Seed"));
    }

    [Fact]
    public void JokersBalloonsPopTwoAHitAndHisBombsKillOnTheirLanes()
    {
        using var round = new Round();
        // No bombs while waiting for an opening, so the player survives the first part.
        round.throws = false;
        round.SkipTo(3);
        Assert.True(round.Until(() => round.Boss().CanBeAttacked(1), 15.0f));
        round.Tap();
        round.Play(1.0f);
        // Popped balloons are those whose meshNode is inactive; one batarang must pop exactly two.
        Assert.Equal(2, round.boss.GetComponent<BossJoker>().balloons.Count(b => !b.meshNode.activeSelf));
        Assert.Contains("HUD/BossHealthBar/Health: 66%", round.game.Shown("HUD"));

        // Bombs are allowed from here on, and the player stays put until one lands on their lane.
        round.throws = true;
        round.Printed();
        Assert.True(round.Until(() => !round.player.alive, 15.0f));
        Assert.Contains("audio: Play Joker_Explo", round.Printed());
        Assert.Contains("Death_Bomb", round.player.character.animator.triggers);
    }

    [Fact]
    public void PenguinsMinionsFallToBatarangsOnlyWhileRetreatingAndKillInTheirLane()
    {
        using var round = new Round();
        round.SkipTo(0);
        BossPenguinMinion minion = round.NextCharge();
        // The time the charge started, used for the same 2.15 s span that Hunt uses.
        float start = Time.time;
        round.MoveTo(Round.Lane(minion));
        // A batarang thrown while the minion advances must not bring it down; it is still shown
        // after the wait.
        round.Tap();
        round.MoveTo(round.SafeLane());
        // Advancing, then at the player for a second each.
        round.Until(() => Time.time - start > 2.15f, 3.0f);
        Assert.True(minion.artContainer.activeSelf);

        round.MoveTo(Round.Lane(minion));
        // Now that the minion is retreating, one batarang hides it and lowers the boss's health to
        // 86%.
        round.Tap();
        round.Play(0.5f);
        Assert.False(minion.artContainer.activeSelf);
        Assert.Contains("HUD/BossHealthBar/Health: 86%", round.game.Shown("HUD"));

        minion = round.NextCharge();
        round.MoveTo(Round.Lane(minion));
        // Standing in a charging minion's lane kills the player within 3 s.
        Assert.True(round.Until(() => !round.player.alive, 3.0f));
    }

    [Fact]
    public void PenguinsMinionOfTwoHealthFallsToTheSecondBatarangAndTheNextOneCharges()
    {
        using var round = new Round();
        // Changes the prefab asset before the fight spawns minions from it, so every minion in
        // this round has 2 health.
        Resources.Load<GameObject>("Bosses/BossPenguin").GetComponent<BossPenguin>().minionPrefab.GetComponent<BossPenguinMinion>().health = 2;
        round.SkipTo(0);
        BossPenguinMinion minion = round.NextCharge();
        float start = Time.time;
        round.MoveTo(round.SafeLane());
        round.Until(() => Time.time - start > 2.15f, 3.0f);

        round.MoveTo(Round.Lane(minion));
        round.Tap();
        round.Play(0.5f);
        // The first batarang leaves the minion standing; the second hides it with the explosion
        // sound.
        Assert.True(minion.artContainer.activeSelf);
        round.Printed();
        round.Tap();
        round.Play(0.5f);
        Assert.False(minion.artContainer.activeSelf);
        Assert.Contains("audio: Play OnTrack_Explo", round.Printed());
        // After the fall, a different minion starts the next charge.
        Assert.NotSame(minion, round.NextCharge());
    }

    //-----------------------------------------------------------------------------------
    // The mended slips

    [Fact]
    public void IvyStaysInPlaceOnceDead()
    {
        using var round = new Round();
        round.throws = false;
        round.SkipTo(1);
        round.MoveTo(0);
        Assert.True(round.Until(() => { round.Hunt(); return round.Boss().CurrentHealthPercentage() == 0.0f; }, 60.0f));
        round.Play(1.0f);
        // Her x is checked to three decimals a second after her health reaches 0.
        Assert.Equal(-3.6f, round.boss.transform.position.x, 3);
    }

    [Fact]
    public void IvyShowsTheSeedOfHerFirstVolley()
    {
        using var round = new Round();
        round.throws = false;
        round.SkipTo(1);
        Transform launch = round.boss.transform.Find("SeedLaunch");
        // Waits for a seed to appear under SeedLaunch; the first seed there must be visible.
        Assert.True(round.Until(() => launch.childCount > 0, 5.0f));
        Assert.True(launch.GetChild(0).gameObject.activeSelf);
    }

    [Fact]
    public void HarleysShotsInFlightGoWithHer()
    {
        using var round = new Round();
        round.SkipTo(4);
        Assert.True(round.Until(() => Host.ActiveComponents().OfType<BossHarleyProjectile>().Any(), 5.0f));
        // Restarts from the pause menu while a shot is in flight; no Harley projectile may remain
        // active.
        round.game.Do("call HUD.OnPauseButtonPressed", "call PauseMenu.RestartButtonPressed");
        Assert.DoesNotContain(Host.ActiveComponents(), c => c.name.StartsWith("Harley_Projectile"));
    }

    [Fact]
    public void BeatenHarleyCannotBeHitAgainSoTheOrderGoesOnToIvy()
    {
        using var round = new Round();
        round.runner.track.debugDontSpawnObstacles = true;
        round.throws = false;
        round.SkipTo(4);
        // One batarang a taunt, so the last hit lands while her shield is down.
        Assert.True(round.Until(() =>
        {
            // Only one batarang at a time: Hunt runs only when no Projectile is active.
            if (!Host.ActiveComponents().OfType<Projectile>().Any())
            {
                round.Hunt();
            }
            return round.Boss().CurrentHealthPercentage() <= 0.0f;
        }, 90.0f));
        // A beaten Harley takes no more hits. Beat then waits for her removal, and the next boss
        // must be Poison Ivy.
        Assert.False(round.Boss().CanBeAttacked(1));
        Assert.True(round.Beat());
        Assert.True(round.Until(() => round.boss != null, 60.0f));
        Assert.Equal(BossDatabase.Type.PoisonIvy, round.runner.currentBossType);
    }

    [Fact]
    public void PenguinThrowsCoinsOnlyOnceHisMinionQuotaIsUsedUp()
    {
        using var round = new Round();
        round.SkipTo(0);
        var minions = new HashSet<BossPenguinMinion>();
        Assert.True(round.Until(() =>
        {
            round.Hunt();
            // Collects every minion that was ever active; coins must not appear before six
            // different minions have.
            minions.UnionWith(Host.ActiveComponents().OfType<BossPenguinMinion>());
            return Host.ActiveComponents().Any(c => c.name.StartsWith("Penguin_Coin"));
        }, 60.0f));
        Assert.Equal(6, minions.Count);
    }

    [Fact]
    public void JokersMarkerGrowsToItsFullSizeAtImpact()
    {
        using var round = new Round();
        round.SkipTo(3);
        BossJoker joker = round.boss.GetComponent<BossJoker>();
        GameObject marker = null;
        Assert.True(round.Until(() => (marker = Host.ActiveComponents().Select(c => c.gameObject).FirstOrDefault(g => g.name.StartsWith("Joker_Target"))) != null, 5.0f));
        // A new marker starts at targetMinScale.
        Assert.Equal(joker.targetMinScale, marker.transform.localScale.x, 3);
        float scale = 0.0f;
        // Keeps the last scale seen while the marker is active; the marker hides at impact.
        Assert.True(round.Until(() => { if (marker.activeSelf) { scale = marker.transform.localScale.x; } return !marker.activeSelf; }, 5.0f));
        Assert.InRange(scale, joker.targetMaxScale - 0.1f, joker.targetMaxScale);
    }

    [Fact]
    public void DestroyBossFastIsCompletedByOneKillWithinTheTime()
    {
        // Two separate rounds with their own save files; the slow one is disposed, and its errors
        // checked, before the fast one starts.
        using (var slow = new Round(Round.GoalsBefore("goal_ivy_fast")))
        {
            slow.throws = false;
            slow.SkipTo(1);
            // Waits a full 60 s first, so the kill comes too late for the goal.
            slow.Play(60.0f);
            Assert.True(slow.Beat());
            slow.Play(8.0f);
            Assert.DoesNotContain("complete: DestroyBossFast", slow.Printed());
        }

        using var round = new Round(Round.GoalsBefore("goal_ivy_fast"));
        round.throws = false;
        round.SkipTo(1);
        Assert.True(round.Beat());
        // The goal notice must show this goal's text within 8 s of the kill.
        Assert.True(round.Until(() => round.game.Shown("GoalNotice").Contains("Description: Defeat Poison Ivy within 60 seconds."), 8.0f));
        Assert.Contains("complete: DestroyBossFast", round.Printed());
    }
}
