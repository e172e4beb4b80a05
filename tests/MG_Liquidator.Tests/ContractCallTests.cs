/*
 * Tests the contact's phone call from dial to hang-up on the test host. Each test resets the
 * language and decline state, then dials the contact with keys scheduled on the game clock. It
 * runs frames until the call ends and then checks what the call left behind: the contract,
 * difficulty caps, blips, timing and the settings file. Start must run first in every test because
 * GameState and Localization are static and otherwise carry values over from earlier tests. Tests
 * that write the settings file delete it so later starts see the defaults.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Native;
using iFruitAddon2;
using Xunit;

namespace MG_Liquidator.Tests
{
    public class ContractCallTests
    {
        /// <summary>
        /// Path relative to the working directory. Tests create and delete this file, and its
        /// absence means the defaults apply.
        /// </summary>
        const string Ini = "scripts/MG_Liquidator.ini";

        /// <summary>Starts the mod in English with no declined offers.</summary>
        static void Start()
        {
            // Static state from an earlier test would leak in here. A leftover decline count or
            // block would stop the contact from offering the menu.
            Localization.CurrentLanguage = Language.English;
            GameState.DeclineCount = 0;
            GameState.CallsBlocked = false;
            HostRun.Start();
        }

        [Fact]
        public void PickingHardStartsAContractAtAStreetWithARoute()
        {
            Start();
            // Preset to a nonzero count so the later assertion proves that accepting a contract
            // resets it to 0.
            GameState.DeclineCount = 2;
            // Read before the call because the counter is static and may already be nonzero, so
            // the check is relative.
            int started = Statistics.MissionsStarted;
            // When each step of the accept half first shows: the choice, the briefing, the GPS coordinates.
            string[] steps = { "difficulty selected", Localization.Get("CallWhenThere"), Localization.Get("Received") };
            var shownAt = new Dictionary<string, int>();
            // Presses 3 (Hard) 500 ms of game time after now and holds it for 300 ms, so the menu
            // is already up when the key arrives.
            HostRuntime.ScheduleKey(Keys.D3, HostRuntime.GameTime + 500, 300);
            CustomiFruit.Dial(PhoneContactScript.ContactName);
            // Each frame records the first game time that each step's text appears. The
            // ContainsKey guard keeps the earliest time even though the text stays on screen.
            HostRun.Until(() =>
            {
                foreach (string step in steps)
                    if (!shownAt.ContainsKey(step) && HostRuntime.ScreenLines.Any(l => l.Contains(step))) shownAt[step] = HostRuntime.GameTime;
                // The call is over once the phone has closed and the cellphone is enabled again.
                return !PhoneContactScript.Phone.IsOpen && !PlayerState.DisableCellphone;
            });

            Assert.Equal(PhoneContactScript.ContactName, PhoneContactScript.Phone.Contacts.Single().Name);
            // Hard's caps: 50 enemies, 10 vehicles, a vehicle chance of 100 and 15 targets.
            Assert.Equal((50, 10, 100, 15), (GameState.MaxEnemies, GameState.MaxVehicles, GameState.MaxVehicleChance, GameState.MaxTargets));
            Assert.Contains(HostRuntime.ScreenLines, l => l.Contains("Hard~w~ difficulty selected"));
            // Each clip is 1152 ms long and plays out before the next: the beep and the ring, then the
            // briefing's two parts.
            Assert.InRange(shownAt[steps[1]] - shownAt[steps[0]], 2 * 1152, 2 * 1152 + 300);
            Assert.InRange(shownAt[steps[2]] - shownAt[steps[1]], 2 * 1152, 2 * 1152 + 300);
            // The street name is derived from the target point and must appear in both the spoken
            // subtitle and the GPS notification.
            string street = MapLocation.GetStreetName(LiquidatorMission.TargetLocation);
            Assert.Contains(street, HostRuntime.LastSubtitle);
            Assert.Contains(street, HostRuntime.LastNotification);
            // Single also proves that no other blip exists at this stage.
            Blip blip = HostRuntime.Blips.Single();
            Assert.True(blip.ShowRoute);
            Assert.Equal(LiquidatorMission.TargetLocation, blip.Position);
            Assert.True(LiquidatorMission.AwaitingArrival && LiquidatorMission.MissionActive);
            Assert.Equal(0, GameState.DeclineCount);
            Assert.Equal(started + 1, Statistics.MissionsStarted);
            // The phone prop was held in the hand during the call and is gone after it.
            var phone = (Prop)Function.Log.First(c => c.Hash == Hash.ATTACH_ENTITY_TO_ENTITY).Args[0];
            Assert.False(phone.Exists());
        }

        [Fact]
        public void NoKeyFor20SecondsGivesNormal()
        {
            Start();
            // No key is pressed, so the menu runs out and the contract starts at the default
            // level.
            HostRun.Call();
            // Normal's caps: 15 enemies, 2 vehicles, a vehicle chance of 15 and 3 targets.
            Assert.Equal((15, 2, 15, 3), (GameState.MaxEnemies, GameState.MaxVehicles, GameState.MaxVehicleChance, GameState.MaxTargets));
            Assert.True(LiquidatorMission.MissionActive);
        }

        [Fact]
        public void ZeroClosesTheMenuWithoutAContract()
        {
            Start();
            // 0 closes the menu, so the call ends with nothing started and no blip placed.
            HostRun.Call(Keys.D0);
            Assert.False(PhoneContactScript.Phone.IsOpen);
            Assert.False(PhoneContactScript.IsCallActive);
            Assert.False(LiquidatorMission.MissionActive);
            Assert.Empty(HostRuntime.Blips);
        }

        [Fact]
        public void LanguagePreviewsAtOnceAndZeroRestoresThePreviousOne()
        {
            Start();
            // 4 opens the language step, 3 previews a language at once, and 0 leaves the step with
            // the earlier language restored.
            HostRun.Call(Keys.D4, Keys.D3, Keys.D0, Keys.D1);
            Assert.Contains(HostRuntime.ScreenLines, l => l.Contains("LINGUA"));
            Assert.Equal(Language.English, Localization.CurrentLanguage);
            // Only a preview took place, so nothing was written to the settings file.
            Assert.False(File.Exists(Ini));
        }

        [Fact]
        public void LanguageSavedWithSixIsAppliedAtTheNextStart()
        {
            Start();
            // Here 6 saves the chosen language to the settings file.
            HostRun.Call(Keys.D4, Keys.D2, Keys.D6, Keys.D1);
            Assert.Contains("Language = Russian", File.ReadAllText(Ini));

            // Reset before the restart so that Russian can only come from the saved file.
            Localization.CurrentLanguage = Language.English;
            HostRun.Restart();
            Assert.Equal(Language.Russian, Localization.CurrentLanguage);
            // Removes the file and restores English so later tests start from the defaults.
            File.Delete(Ini);
            Localization.CurrentLanguage = Language.English;
        }

        /// <summary>
        /// The values differ in letter case, which shows the difficulty name is matched regardless
        /// of case.
        /// </summary>
        [Theory]
        [InlineData("easy", 5, 1, 5, 1)]
        [InlineData("NORMAL", 15, 2, 15, 3)]
        [InlineData("Hard", 50, 10, 100, 15)]
        public void QuickModeFromTheSettingsFileSkipsTheMenu(string value, int maxEnemies, int maxVehicles, int maxVehicleChance, int maxTargets)
        {
            Start();
            // Written before the restart because the settings are read when the mod starts.
            File.WriteAllText(Ini, "[Settings]\nQuickModeDifficulty = " + value + "\n");
            HostRun.Restart();
            HostRun.Call();
            // Deleted before the asserts, so a failing assert still leaves no file behind.
            File.Delete(Ini);
            // The menu header never appears: the saved difficulty is used directly.
            Assert.DoesNotContain(HostRuntime.ScreenLines, l => l.Contains("Select contract"));
            Assert.Equal((maxEnemies, maxVehicles, maxVehicleChance, maxTargets), (GameState.MaxEnemies, GameState.MaxVehicles, GameState.MaxVehicleChance, GameState.MaxTargets));
            Assert.True(LiquidatorMission.MissionActive);
        }

        [Fact]
        public void APlayerDeadDuringTheCallGetsNoContract()
        {
            Start();
            HostRuntime.ScheduleKey(Keys.D2, HostRuntime.GameTime + 500, 300);
            CustomiFruit.Dial(PhoneContactScript.ContactName);
            // The player dies right after dialling, before the key scheduled 500 ms later arrives.
            HostRuntime.Player.Character.Health = 0;
            // 2000 ms covers the scheduled key press and its hold.
            HostRuntime.RunFor(2000);

            Assert.False(LiquidatorMission.MissionActive);
            Assert.Equal(0, Statistics.MissionsStarted);
            Assert.Empty(HostRuntime.Blips);
        }
    }
}
