// Issue 6: the contract's end — target killed (payout), target escaped, player dead.
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using Xunit;
namespace MG_Liquidator.Tests
{
    /// <summary>
    /// Holds the end-of-contract tests and helpers that ServicesCallTests and TargetAITests reuse
    /// to reach a found target and to check cleanup and saved statistics.
    /// </summary>
    public class ContractEndTests
    {
        /// <summary>
        /// AssertSaved reads the statistics from this same settings file.
        /// </summary>
        const string Ini = "scripts/MG_Liquidator.ini";

        /// <summary>Starts the mod, takes a contract at the given difficulty, drives to the spot and waits for the briefed target.</summary>
        internal static Ped FoundTarget(Keys difficulty)
        {
            // A fresh start, so no contract or entity remains from an earlier test.
            HostRun.Start();
            return NextTarget(difficulty);
        }

        /// <summary>Takes a contract at the given difficulty, drives to the spot and waits for the briefed target.</summary>
        internal static Ped NextTarget(Keys difficulty)
        {
            HostRun.Call(difficulty);
            // Moves the player onto the only route blip, the contract point, which counts as
            // arriving there.
            HostRuntime.Player.Character.Position = HostRuntime.Blips.Single(b => b.ShowRoute).Position;
            // Runs frames until the arrival search has found and briefed the target; the found ped
            // is then read from SelnoBex.Target.
            HostRun.Until(() => TargetFinder.TargetFound);
            Assert.NotNull(SelnoBex.Target.Ped);
            return SelnoBex.Target.Ped;
        }

        /// <summary>
        /// Checks that the contract is fully over. Neither the route blip nor the target's named
        /// blip may remain.
        /// </summary>
        internal static void AssertEndedAndCleaned()
        {
            Assert.False(LiquidatorMission.MissionActive);
            Assert.Equal(ContractStatus.None, GameState.ActiveStage);
            Assert.Null(SelnoBex.Target.Ped);
            Assert.DoesNotContain(HostRuntime.Blips, b => b.ShowRoute || b.Name == Localization.Get("TargetName"));
        }

        /// <summary>
        /// Checks the saved counters as text written to the settings file when the contract ends.
        /// </summary>
        internal static void AssertSaved(int eliminated, int started)
        {
            string ini = File.ReadAllText(Ini);
            Assert.Contains($"TargetsEliminated = {eliminated}", ini);
            Assert.Contains($"MissionsStarted = {started}", ini);
        }

        [Fact]
        public void KillOnHardPaysAmbushRewardSavesStatsCleansUpAndEndsTheContract()
        {
            Ped target = FoundTarget(Keys.D3);
            // Set after the target is found, so the payout at the kill uses the Ambush event.
            GameState.CurrentSpecialEvent = SpecialEvent.Ambush;
            // Read now because each guard adds 100 to the base reward.
            int guards = Bodyguards.GuardCount;
            int xp = GameState.Experience;

            target.Health = 0;
            HostRun.Until(() => !LiquidatorMission.MissionActive);

            // Hard (enemy cap 50): 3x, Ambush: 3x more; the kill is counted before the reward.
            Assert.Equal((5000 + 100 + guards * 100) * 3 * 3, HostRuntime.Player.Money);
            // 250 is 50 for the kill plus 200 for Ambush, the same split that
            // SpecialEventsMultiplyTheRewardAndAddExperience checks.
            Assert.Equal(xp + 250, GameState.Experience);
            // The kill leaves a wanted level of 3. Full armor is the top tier's heal, and the
            // blackops model is among the spawned ambushers.
            Assert.Equal(3, HostRuntime.Player.WantedLevel);
            Assert.Equal(100, HostRuntime.Player.Character.Armor);
            Assert.Contains(HostRuntime.Entities, e => e.Model == new Model("s_m_y_blackops_01"));
            AssertEndedAndCleaned();
            // No longer persistent, so the game may remove the body itself.
            Assert.False(target.IsPersistent);
            // One target eliminated in one started mission, as written to the file.
            AssertSaved(1, 1);

            // The ambushers, guards and vehicles stay for the fight and go once the player is far away.
            HostRuntime.Player.Character.Position += new Vector3(3000f, 0f, 0f);
            HostRuntime.RunFrames(200);
            Assert.Empty(HostRuntime.Blips);
            // Only the player and the released target body may remain; the message names any other
            // model that is left.
            Assert.All(HostRuntime.Entities, e => Assert.True(e == HostRuntime.Player.Character || e == target, e.Model.ToString()));

            // The next start loads the saved level and experience, which the contact's menu shows; a
            // new call starts a new contract.
            Statistics.TargetsEliminated = 0;
            GameState.Experience = 0;
            HostRun.Restart();
            // Level 1 comes from the loaded statistics.
            Assert.Equal(1, GameState.Level);
            HostRun.Call(Keys.D1);
            // The contact's menu shows the rank and the loaded experience.
            Assert.Contains(HostRuntime.ScreenLines, l => l.Contains($"Rank: {Localization.Get("RankRookie")} | Exp: {xp + 250} |"));
            Assert.True(LiquidatorMission.MissionActive);
            // Missions started counts on from the loaded 1.
            Assert.Equal(2, Statistics.MissionsStarted);
        }

        [Fact]
        public void BlitzTimerAtZeroFailsTheContract()
        {
            FoundTarget(Keys.D2);
            // The target type, the blitz flag and a short timer are set by hand, so the order runs
            // out well within the 10000 ms wait.
            SelnoBex.Target.Type = TargetType.Gangster;
            GameState.IsBlitzMission = true;
            GameState.BlitzTimer = 2;
            HostRuntime.RunFrames(5);
            // While the timer runs, the help text starts with the timer label.
            Assert.StartsWith(Localization.Get("BlitzOrderTimer"), HostRuntime.LastHelpText);

            HostRun.Until(() => !LiquidatorMission.MissionActive, 10000);

            Assert.Equal(Localization.Get("TargetEscapedLong"), HostRuntime.LastSubtitle);
            // The escape penalty takes the balance below zero.
            Assert.True(HostRuntime.Player.Money < 0);
            Assert.False(GameState.IsBlitzMission);
            AssertEndedAndCleaned();
        }

        [Fact]
        public void PlayerDeathFailsTheContractAndRespawnIsHandledOnce()
        {
            FoundTarget(Keys.D2);
            HostRuntime.Player.Character.Health = 0;
            HostRun.Until(() => !LiquidatorMission.MissionActive);

            AssertEndedAndCleaned();
            AssertSaved(0, 1);
            // Death is noted at once, and the respawn later clears it.
            Assert.True(DeathHandler.WasDead);

            // The log file is appended across tests, so respawn lines are counted relative to this
            // point.
            int before = RespawnLines();
            // Waits the full respawn time plus a margin so the respawn can take place.
            HostRuntime.RunFor(World.RespawnMs + 1000);
            Assert.True(HostRuntime.Player.Character.IsAlive);
            Assert.False(DeathHandler.WasDead);
            // Exactly one new line shows that the respawn was handled once and not on every frame.
            Assert.Equal(before + 1, RespawnLines());
            Assert.Empty(HostRuntime.Blips);
        }

        static int RespawnLines()
        {
            // The log sits in the same directory as the mod's assembly.
            string log = Path.Combine(Path.GetDirectoryName(typeof(Main).Assembly.Location), "MG_Liquidator.log");
            return File.ReadAllLines(log).Count(l => l.EndsWith("Player respawned."));
        }

        /// <summary>Sets the two counters and the difficulty, then pays a kill with the given weapon out.</summary>
        static int Reward(int enemyCap, SpecialEvent ev, WeaponHash weapon)
        {
            // The counters are set after the start so that loading saved statistics cannot
            // overwrite them.
            HostRun.Start();
            HostRuntime.Player.Character.Health = 100;
            Statistics.TargetsEliminated = 2;
            Bodyguards.GuardCount = 3;
            GameState.MaxEnemies = enemyCap;
            GameState.CurrentSpecialEvent = ev;
            // The weapon is given equipped because the payout checks the player's current weapon,
            // and a sniper rifle adds a bonus.
            HostRuntime.Player.Character.Weapons.Give(weapon, 10, true, true);
            // Called directly, without a contract, so only the payout logic runs.
            ContractPayout.RewardTargetKill();
            // The payout consumes the special event and resets it to None.
            Assert.Equal(SpecialEvent.None, GameState.CurrentSpecialEvent);
            return HostRuntime.Player.Money;
        }

        /// <summary>
        /// The base is 5000 + 2 * 100 + 3 * 100 = 5500. A cap of 40 triples it to 16500 and a cap
        /// of 5 halves it to 2750. Health is 200 at cap 40, 150 at 15 and 100 below, and only cap
        /// 40 also gives full armor.
        /// </summary>
        [Theory]
        [InlineData(40, 16500, 200, 100)]
        [InlineData(15, 5500, 150, 0)]
        [InlineData(14, 5500, 100, 0)]
        [InlineData(5, 2750, 100, 0)]
        public void RewardAndHealFollowTheDifficultyTiers(int enemyCap, int reward, int health, int armor)
        {
            Assert.Equal(reward, Reward(enemyCap, SpecialEvent.None, WeaponHash.Unarmed));
            Assert.Equal(health, HostRuntime.Player.Character.Health);
            Assert.Equal(armor, HostRuntime.Player.Character.Armor);
        }

        /// <summary>
        /// For a cap of 15 the base is 5500. BabaYaga, Ambush and Millionaire multiply it by 10, 3
        /// and 5 and add 500, 200 and 300 experience.
        /// </summary>
        [Theory]
        [InlineData(SpecialEvent.BabaYaga, 10, 500)]
        [InlineData(SpecialEvent.Ambush, 3, 200)]
        [InlineData(SpecialEvent.Millionaire, 5, 300)]
        public void SpecialEventsMultiplyTheRewardAndAddExperience(SpecialEvent ev, int mult, int xp)
        {
            Assert.Equal(5500 * mult, Reward(15, ev, WeaponHash.Pistol));
            Assert.Equal(50 + xp, GameState.Experience); // the start loaded no saved experience
        }

        [Fact]
        public void SniperKillAddsHalfAfterTheEventMultiplier()
        {
            // The worked example: (5000 + 200 + 300) * 3 * 10 * 1.5.
            Assert.Equal(247500, Reward(45, SpecialEvent.BabaYaga, WeaponHash.HeavySniper));
            // 50 for the kill, 500 for BabaYaga and 100 for the sniper kill.
            Assert.Equal(50 + 500 + 100, GameState.Experience);
            // A sniper kill is also announced with this notification.
            Assert.Equal(Localization.Get("CleanWork"), HostRuntime.LastNotification);
        }

        /// <summary>
        /// The rank changes just above 300, 1000, 2500 and 5000 experience: 300 is still a rookie
        /// and 301 is an enforcer.
        /// </summary>
        [Theory]
        [InlineData(300, "RankRookie")]
        [InlineData(301, "RankEnforcer")]
        [InlineData(1001, "RankProfessional")]
        [InlineData(2501, "RankMaster")]
        [InlineData(5001, "RankLegend")]
        public void RankNameFollowsExperience(int xp, string rank)
        {
            GameState.Experience = xp;
            Assert.Equal(Localization.Get(rank), GameState.GetRankName());
        }
    }
}
