/*
 * Tests how a found target and the actors around it react. FindTarget repeats contracts until an
 * on-foot target fits, then removes guards, squads and marks and disarms it, so each test adds
 * only the actors it needs. Tests drive the AI by setting static state such as
 * TargetAI.TargetAlerted, Target.Behavior and Target.Type directly and then running game frames or
 * time. They cover spotting, fleeing and escape, the delayed police call, backup helicopters,
 * guards, squads, bombers and ejected car occupants. Dispose runs after every test and fails it if
 * any script wrote an error.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;
using SelnoBex;
using Xunit;
namespace MG_Liquidator.Tests
{
    public class TargetAITests : IDisposable
    {
        static Ped Me => Game.Player.Character;

        /// <summary>Starts contracts at the given difficulty until one's target, found on foot (no rich target in a
        /// car), has a profile that fits; then the target is unarmed and there are no guards, squads or bombers.</summary>
        static Ped FindTarget(Keys difficulty, Func<bool> fits)
        {
            // Each pass calls FoundTarget, which restarts the host, so a rejected contract is
            // discarded whole.
            do
            {
                ContractEndTests.FoundTarget(difficulty);
            } while (Target.Ped.CurrentVehicle != null || !fits());
            foreach (Ped p in Bodyguards.Guards) p.Delete();
            Squads.Cleanup();
            MarkedTargets.ClearMarkedPeds();
            // Unarmed, so no shots from the target disturb the test.
            Target.Ped.Weapons.Give(WeaponHash.Unarmed, 0, true, true);
            return Target.Ped;
        }

        /// <summary>A Normal contract at level 0: a Civilian target, whose profile holds the police call.</summary>
        static Ped FindTarget() => FindTarget(Keys.D2, () => true);

        static Ped AddGuard()
        {
            // The guard joins the target's relationship group and ped group. Adding it to Guards
            // makes the bodyguard logic handle it like the spawned guards.
            Ped guard = Bodyguards.CreateGuard(Target.Ped, TargetGroup.RelationshipGroupHash, TargetGroup.PedGroup);
            Bodyguards.Guards.Add(guard);
            return guard;
        }

        static bool Shown(string text) => HostRuntime.ScreenLines.Any(l => l.Contains(text));

        /// <summary>No script may throw in any of these runs.</summary>
        public void Dispose() => Assert.DoesNotContain("[error]", HostRun.Output.ToString());

        [Fact]
        public void AnUnseenFarTargetNeitherActsNorFailsAndItsDrawnActionFiresOnlyAfterTheAlert()
        {
            Ped target = FindTarget();
            Assert.Equal(TargetType.Civilian, Target.Type);
            // A Civilian target has exactly one extra action, the police call.
            Assert.Equal(ExtraAction.CallCops, Assert.Single(TargetAI_ExtraActions.ActiveExtraActions));
            int delay = TargetAI_ExtraActions.ExtraActionDelay;

            // Far beyond the escape distance, but not fleeing: nothing happens.
            Me.Position = target.Position + new Vector3(TargetChecker.EscapeDistance + 350f, 0f, 0f);
            // Runs well past the action's delay to show that nothing fires without an alert.
            HostRuntime.RunFor(delay + 10000);
            Assert.False(TargetAI.TargetAlerted);
            Assert.False(Shown("TARGET IS CALLING THE POLICE"));
            // The contract did not fail: the money is unchanged and there is no wanted level.
            Assert.Equal((0, 0), (Game.Player.WantedLevel, Game.Player.Money));
            Assert.True(LiquidatorMission.MissionActive);

            // Stay keeps the target in place, so only the alert starts the timed call.
            Target.Behavior = Behavior.Stay;
            TargetAI.TargetAlerted = true;
            int alertedAt = HostRuntime.GameTime;
            HostRun.Until(() => Shown("TARGET IS CALLING THE POLICE"), delay + 5000);
            // The interval, then the call is dialled for 1.5 s before the warning.
            Assert.InRange(HostRuntime.GameTime - alertedAt, delay + 1500, delay + 1600);
            // The call ends with wanted level 2, and the fired action leaves the list.
            HostRun.Until(() => Game.Player.WantedLevel == 2, 15000);
            Assert.Empty(TargetAI_ExtraActions.ActiveExtraActions);
        }

        [Fact]
        public void AFleeingTargetFleesAgainAfterItsPoliceCallAndThenEscapesWithThePenalty()
        {
            Ped target = FindTarget();
            // Read now because each guard adds 100 to the escape penalty.
            int guards = Bodyguards.GuardCount;
            Target.Behavior = Behavior.Flee;
            Me.Position = target.Position + new Vector3(30f, 0f, 0f);
            TargetAI.TargetAlerted = true;
            HostRun.Until(() => target.IsFleeing);
            HostRun.Until(() => Game.Player.WantedLevel == 2, 90000);
            // During the call the target stops fleeing, and the task is None once the call is
            // over.
            Assert.Equal("None", target.Task.Current); // the call is over and the phone put away

            // One frame later the target flees from the player again.
            HostRuntime.RunFrame();
            Assert.Equal(("FleeFrom", (Entity)Me), (target.Task.Current, target.Task.Target));
            Assert.True(TargetAI.IsFleeing);

            Me.Position = target.Position + new Vector3(2000f, 0f, 0f);
            HostRun.Until(() => !LiquidatorMission.MissionActive);
            Assert.Contains("[subtitle] " + Localization.Get("TargetEscapedFailed"), HostRuntime.ScreenLines);
            // For example, with 2 guards the penalty is -(5000 + 200) * 3 = -15600.
            Assert.Equal(-(5000 + guards * 100) * 3, Game.Player.Money);
            ContractEndTests.AssertEndedAndCleaned();
            Assert.Empty(HostRuntime.Blips);
            // Only the player and the escaped target remain.
            Assert.All(HostRuntime.Entities, e => Assert.True(e == Me || e == target, e.Model.ToString()));
            ContractEndTests.AssertSaved(0, 1);
            Assert.False(TargetAI.IsFleeing);
        }

        /// <summary>Alerts the target to flee, then moves the player beyond the escape distance at the given time.</summary>
        static void EscapeAt(Ped target, int gameTime)
        {
            Target.Behavior = Behavior.Flee;
            TargetAI.TargetAlerted = true;
            // Waits until both the given time has come and the target is fleeing; a time of 0
            // means as soon as it flees.
            HostRun.Until(() => HostRuntime.GameTime >= gameTime && TargetAI.IsFleeing);
            Me.Position = target.Position + new Vector3(TargetChecker.EscapeDistance + 350f, 0f, 0f);
            HostRun.Until(() => !LiquidatorMission.MissionActive);
        }

        [Fact]
        public void AContractEscapedWhileItsExtraActionWaitsOrDialsLeavesTheNextContractAlone()
        {
            // Escaped during the interval before the police call.
            Ped first = FindTarget();
            // The time by which the first contract's police call would have fired, plus a margin.
            int end = HostRuntime.GameTime + TargetAI_ExtraActions.ExtraActionDelay + 2000;
            EscapeAt(first, 0);

            // The next contract's target, unseen: the old wait ends meanwhile, and no action fires.
            Ped target = ContractEndTests.NextTarget(Keys.D2);
            Me.Position = target.Position + new Vector3(TargetChecker.EscapeDistance + 350f, 0f, 0f);
            // Runs at least 30 s and past the first contract's old deadline.
            HostRuntime.RunFor(Math.Max(30000, end - HostRuntime.GameTime));
            Assert.False(TargetAI.TargetAlerted);
            Assert.False(Shown("TARGET IS CALLING THE POLICE"));
            Assert.Equal(0, Game.Player.WantedLevel);
            // The new contract's own police call is still queued and untouched.
            Assert.Equal(ExtraAction.CallCops, Assert.Single(TargetAI_ExtraActions.ActiveExtraActions));

            // Escaped while the target dials the police, before its warning.
            Me.Position = target.Position + new Vector3(30f, 0f, 0f);
            // The escape comes 700 ms into the 1.5 s dial that follows the delay, before the
            // warning would show.
            EscapeAt(target, HostRuntime.GameTime + TargetAI_ExtraActions.ExtraActionDelay + 700);
            HostRuntime.RunFor(3000);
            Assert.False(Shown("TARGET IS CALLING THE POLICE"));
        }

        [Fact]
        public void CalledBackupSendsHelicopterWavesAtThePlayerAndIsReleasedWithTheBombersWhenTheContractEnds()
        {
            // Hard draws every type; Cop, Mercenary and Executive targets call backup alone.
            Ped target = FindTarget(Keys.D3, () => TargetAI_ExtraActions.ActiveExtraActions.SequenceEqual(new[] { ExtraAction.CallBackup }));
            Target.Behavior = Behavior.Stay;
            Target.Type = TargetType.Biker;
            AddGuard();
            TargetAI.TargetAlerted = true;
            // Waits for the backup action to finish and leave the list, which is the delay plus
            // the spawning time.
            HostRun.Until(() => !TargetAI_ExtraActions.ActiveExtraActions.Any(), TargetAI_ExtraActions.ExtraActionDelay + 30000);

            Assert.True(Shown("CALLING REINFORCEMENTS"));
            var helis = HostRuntime.Entities.OfType<Vehicle>().Where(v => v.Model.IsHelicopter).ToList();
            // Three helicopters per wave; with 2 waves that is 6.
            Assert.Equal(HelicopterSquad.WaveCount * 3, helis.Count);
            Assert.All(helis, h => Assert.NotNull(h.AttachedBlip));
            Assert.All(HelicopterSquad.Peds, p => Assert.Equal(("Combat", (Entity)Me), (p.Task.Current, p.Task.Target)));

            // A crew member killed in the fight goes, by the distance clean-up, once the player is away.
            Ped shot = HelicopterSquad.Peds[0];
            shot.Health = 0;
            // 150 units away is enough for the distance cleanup to remove the dead crew member
            // within 3 s.
            Me.Position = shot.Position + new Vector3(150f, 0f, 0f);
            HostRun.Until(() => !shot.Exists(), 3000);

            target.Health = 0;
            HostRun.Until(() => !LiquidatorMission.MissionActive);
            // When the contract ends, the helicopter crews and the marked peds are released.
            Assert.Empty(HelicopterSquad.Peds);
            Assert.Empty(MarkedTargets.MarkedPeds);
        }

        [Fact]
        public void BackupWhoseCrewCannotBeCreatedStillEndsTheAction()
        {
            Ped target = FindTarget(Keys.D3, () => TargetAI_ExtraActions.ActiveExtraActions.SequenceEqual(new[] { ExtraAction.CallBackup }));
            Target.Behavior = Behavior.Stay;
            Target.Type = TargetType.Biker; // its crew come from the worker models
            // The model array is overwritten in place so the spawner, holding the same array, gets
            // only invalid models. The saved copy is restored in finally so later tests get real
            // models.
            string[] models = PedModelLists.WorkerPedModels, saved = (string[])models.Clone();
            for (int i = 0; i < models.Length; i++) models[i] = "no_such_model";
            try
            {
                TargetAI.TargetAlerted = true;
                // The spawn of the waves returns: the action is done.
                HostRun.Until(() => !TargetAI_ExtraActions.ActiveExtraActions.Any(), TargetAI_ExtraActions.ExtraActionDelay + 30000);
                Assert.True(Shown("CALLING REINFORCEMENTS"));
                // No crew was created, yet the action still ended.
                Assert.Empty(HelicopterSquad.Peds);
            }
            finally { Array.Copy(saved, models, saved.Length); }
        }

        /// <summary>
        /// Fires one bullet of damage 1 from the ped's position to 0.6 above it, credited to the
        /// player, which counts as the player attacking that ped.
        /// </summary>
        static void Hit(Ped ped) => World.ShootSingleBullet(ped.Position, ped.Position + new Vector3(0f, 0f, 0.6f), 1, new WeaponAsset(WeaponHash.Pistol), Me);

        [Fact]
        public void SpottingReasonWeaponWinsOverAggression()
        {
            Ped target = FindTarget();
            // Cleared so the target stands still and faces the same way.
            target.Task.ClearAllImmediately();
            Me.Weapons.Give(WeaponHash.Pistol, 50, true, true);
            // 10 units in front of the target, with a pistol equipped and then firing: both the
            // weapon and the attack could count as the reason.
            Me.Position = target.Position + target.ForwardVector * 10f;
            Hit(target);
            HostRuntime.RunFrame();

            Assert.Equal("You've been spotted! Reason: Visible Weapon.", HostRuntime.LastNotification);
            Assert.True(TargetAI.TargetAlerted);
        }

        [Fact]
        public void WeaponIsSeenFartherWhenAimed()
        {
            Ped target = FindTarget();
            target.Task.ClearAllImmediately();
            Me.Weapons.Give(WeaponHash.Pistol, 50, true, true);
            // At 22 units a held weapon is not seen, but an aimed one is.
            Me.Position = target.Position + target.ForwardVector * 22f;
            HostRuntime.RunFrame();
            Assert.False(TargetAI.TargetAlerted);

            // Holding the right mouse button for 60 s keeps the player aiming.
            HostRuntime.ScheduleKey(Keys.RButton, HostRuntime.GameTime, 60000);
            HostRuntime.RunFrame();
            Assert.True(TargetAI.TargetAlerted);
        }

        [Theory]
        [InlineData(Behavior.Flee, "FleeFrom")]
        [InlineData(Behavior.Fight, "Combat")]
        [InlineData(Behavior.Stay, "WanderAround")]
        public void HitGuardAlertsTheTargetThatReactsByItsBehavior(Behavior behavior, string task)
        {
            Ped target = FindTarget();
            Target.Behavior = behavior;
            Ped guard = AddGuard();
            Hit(guard);
            // Two frames let the guard react first and the target's alert follow.
            HostRuntime.RunFrames(2);

            Assert.True(TargetAI.TargetAlerted);
            Assert.Equal(("Combat", (Entity)Me), (guard.Task.Current, guard.Task.Target));
            // The target's task follows its behavior, and only Flee sets the fleeing flag.
            Assert.Equal(task, target.Task.Current);
            Assert.Equal(behavior == Behavior.Flee, TargetAI.IsFleeing);
        }

        [Fact]
        public void SquadEngagesWithSirensAndBlipsOnceAMemberNoticesThePlayer()
        {
            FindTarget();
            // One wave keeps the squad small.
            Squads.WaveCount = 1;
            Squads.SpawnSquads();
            var squad = Squads.Members;
            // Hitting one member makes the whole squad engage.
            Hit(squad[0]);
            HostRuntime.RunFrame();

            Assert.All(squad, p => Assert.Equal(("Combat", (Entity)Me), (p.Task.Current, p.Task.Target)));
            Assert.All(Squads.Vehicles, v => Assert.NotNull(v.AttachedBlip));
            // Each squad vehicle appears as an argument to SET_VEHICLE_SIREN.
            Assert.All(Squads.Vehicles, v => Assert.Contains(Function.Log, c => c.Hash == Hash.SET_VEHICLE_SIREN && c.Args[0] == v));
        }

        [Fact]
        public void BomberGuardExplodesNearThePlayerButNotBesideTheTarget()
        {
            Ped target = FindTarget();
            Target.Type = TargetType.Biker;
            Target.Behavior = Behavior.Stay;
            Ped bomber = AddGuard();
            TargetAI.TargetAlerted = true; // bombers go off during the chase
            // The bomber is 3 units from both the target and the player, so being close to the
            // target keeps it from going off.
            bomber.Position = target.Position + new Vector3(3f, 0f, 0f);
            Me.Position = target.Position + new Vector3(6f, 0f, 0f);
            HostRuntime.RunFor(2000);
            Assert.True(bomber.IsAlive);

            // 30 units from the target, beside the player, the bomber goes off.
            bomber.Position = Me.Position = target.Position + new Vector3(30f, 0f, 0f);
            HostRun.Until(() => bomber.IsDead, 3000); // after the bomb's clip
        }

        [Fact]
        public void ABombersClipCutByThePlayersDeathEndsTheBomberLoop()
        {
            Ped target = FindTarget();
            Target.Type = TargetType.Biker;
            Target.Behavior = Behavior.Stay;
            Me.Position = target.Position + new Vector3(30f, 0f, 0f);
            Ped[] bombers = { AddGuard(), AddGuard() };
            // Two bombers on either side of the player, each 6 units away.
            bombers[0].Position = Me.Position + new Vector3(6f, 0f, 0f);
            bombers[1].Position = Me.Position - new Vector3(6f, 0f, 0f);
            TargetAI.TargetAlerted = true;
            HostRun.Until(() => AudioPlayer.IsPlaying(0), 1000); // the first bomber's clip

            // The player dies while the first bomber's clip plays.
            Me.Health = 0;
            HostRun.Until(() => !LiquidatorMission.MissionActive);
            HostRuntime.RunFor(2000);
            // Neither bomber went off after the death: the loop ended and did not move on to the
            // next bomber.
            Assert.All(bombers, b => Assert.True(b.IsAlive));
        }

        [Fact]
        public void EjectedOccupantsFleeOnceOutAndStanding()
        {
            Ped target = FindTarget();
            // 20 units from the target, so the occupants have someone to flee from.
            Vehicle car = World.CreateVehicle(new Model("blista"), target.Position + new Vector3(20f, 0f, 0f));
            Ped[] occupants = { car.CreatePedOnSeat(VehicleSeat.Driver, new Model("a_m_y_hipster_01")), car.CreatePedOnSeat(VehicleSeat.RightFront, new Model("a_m_y_hipster_01")) };
            OccupantEjector.EjectOccupants(car);
            // Runs until every ejected ped has left the car and stood up.
            HostRun.Until(() => !OccupantEjector.HasPendingPeds, 5000);

            // Each occupant is out of the car and fleeing from the target.
            Assert.All(occupants, p => Assert.Equal((null, "FleeFrom", (Entity)target), (p.CurrentVehicle, p.Task.Current, p.Task.Target)));
        }
    }
}
