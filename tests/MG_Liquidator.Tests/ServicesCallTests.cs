/*
 * Calls the contact while a contract runs, when the call offers services instead of the menu. 1 is
 * a bribe for 5000 that clears the wanted level. 2 buys a GPS tip for 2000, which marks the target
 * once it is found. 0 runs the cancel step. Also tests the action key, which cancels a contract
 * only while no phone is in use and, after the briefing, marks the target again.
 */
using System.Windows.Forms;
using GTA;
using GTA.Math;
using iFruitAddon2;
using Xunit;

namespace MG_Liquidator.Tests
{
    /// <summary>Calling the contact during a contract (services, then the cancel step) and the action key.</summary>
    public class ServicesCallTests
    {
        /// <summary>Starts the mod and takes a Normal contract; the player is far from its point.</summary>
        static void StartContract(int money)
        {
            // Normal contract; the player stays where it started, away from the contract point.
            HostRun.Start();
            HostRun.Call(Keys.D2);
            Assert.True(LiquidatorMission.MissionActive);
            // Money is set after the call so that nothing at the contract's start changes the test
            // balance.
            Game.Player.Money = money;
        }

        [Fact]
        public void BribeTakesFiveThousandAndClearsTheWantedLevel()
        {
            StartContract(6000);
            Game.Player.WantedLevel = 3;

            // The first service is the bribe.
            HostRun.Call(Keys.D1);

            // 6000 - 5000 = 1000 left and no wanted level.
            Assert.Equal(1000, Game.Player.Money);
            Assert.Equal(0, Game.Player.WantedLevel);
        }

        [Fact]
        public void TooLittleMoneyShowsTheErrorAndBuysNothing()
        {
            // One below the bribe's price of 5000.
            StartContract(4999);
            Game.Player.WantedLevel = 3;

            HostRun.Call(Keys.D1);

            Assert.Equal(Localization.Get("NotEnoughFunds"), HostRuntime.LastNotification);
            Assert.Equal(4999, Game.Player.Money);
            Assert.Equal(3, Game.Player.WantedLevel);
        }

        [Fact]
        public void GpsWithNoTargetTakesTwoThousandAndSetsNoWaypoint()
        {
            StartContract(3000);
            var before = new Vector3(1f, 2f, 3f);
            // A known waypoint set first, so an unchanged value shows that no waypoint was set.
            World.WaypointPosition = before;

            HostRun.Call(Keys.D2);

            // 3000 - 2000 = 1000: the tip is paid for even though no target exists yet.
            Assert.Equal(1000, Game.Player.Money);
            Assert.Equal(before, World.WaypointPosition);
        }

        [Fact]
        public void GpsWithAFoundTargetSetsTheWaypointAtTheTarget()
        {
            Ped target = ContractEndTests.FoundTarget(Keys.D2);
            Game.Player.Money = 3000;

            // Read in the frame that the tip is bought: the target moves on afterwards.
            HostRuntime.ScheduleKey(Keys.D2, HostRuntime.GameTime + 500, 300);
            CustomiFruit.Dial(PhoneContactScript.ContactName);
            // Runs frames until the 2000 is taken, which is the frame the tip is bought.
            HostRun.Until(() => Game.Player.Money == 1000);

            Assert.Equal(target.Position, World.WaypointPosition);
            // The waypoint is at the target ped and not at the contract point.
            Assert.NotEqual(LiquidatorMission.TargetLocation, World.WaypointPosition);
        }

        [Fact]
        public void ClosingTheServicesRunsTheCancelStepThatCleansTheContract()
        {
            StartContract(9000);
            Assert.NotEmpty(HostRuntime.Blips);

            HostRun.Call(Keys.D0);

            // Cancelling charges nothing.
            Assert.Equal(9000, Game.Player.Money);
            Assert.False(LiquidatorMission.MissionActive);
            Assert.Equal(Localization.Get("MissionCancelledMsg"), HostRuntime.LastSubtitle);
            Assert.Empty(HostRuntime.Blips);
            Assert.False(PhoneContactScript.IsCallActive);
        }

        [Fact]
        public void ActionKeyCancelsAContractOnceNoPhoneIsInUse()
        {
            StartContract(0);
            // A phone in use makes the action key ignored, and not even recorded as a request.
            HostRuntime.PhoneOut = true;
            HostRuntime.ScheduleKey(Keys.NumPad1, HostRuntime.GameTime, 100);
            HostRuntime.RunFrames(10);
            Assert.True(LiquidatorMission.MissionActive);
            Assert.False(ActionKeyScript.ActionRequested);

            HostRuntime.PhoneOut = false;
            HostRuntime.ScheduleKey(Keys.NumPad1, HostRuntime.GameTime, 100);
            HostRun.Until(() => !LiquidatorMission.MissionActive);

            Assert.False(LiquidatorMission.MissionActive);
            Assert.Equal(Localization.Get("MissionCancelledMsg"), HostRuntime.LastSubtitle);
            Assert.Empty(HostRuntime.Blips);
            // The request flag clears once it has been handled.
            HostRun.Until(() => !ActionKeyScript.ActionRequested);
        }

        [Fact]
        public void ActionKeyAfterTheBriefingKeepsTheContract()
        {
            Ped target = ContractEndTests.FoundTarget(Keys.D2);
            // With the target's blip removed, the action key after the briefing must mark the
            // target again.
            target.AttachedBlip.Delete();
            HostRuntime.ScheduleKey(Keys.NumPad1, HostRuntime.GameTime, 100);
            HostRuntime.RunFrames(2);

            Assert.True(LiquidatorMission.MissionActive);
            Assert.NotNull(target.AttachedBlip); // marked again
            Assert.False(ActionKeyScript.ActionRequested);
        }
    }
}
