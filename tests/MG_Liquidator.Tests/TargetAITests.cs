using System;
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;
using SelnoBex;
using Xunit;
using Target = SelnoBex.Target;
using Guards = MG_Liquidator.MG_550_TypePedCheckerWeaponFunctionPedAIGroupBipShowHelpMessagePlayAnimationPlayervehicleCallVehicleBipUIWantedCheckerCallTypeExtraActionGroupFunctionNotifyGroupExtraActionExtraActionGroupVehicleCheckerVehicleCallExtraActionFinder_550;
using Squads = MG_Liquidator.MG_574_ShowHelpMessageFunctionExtraActionAIWeaponPedGroupBipWantedCheckerPlayAnimationNotifyTypePedFinderCallPlayerVehiclevehicleNotifyCheckerFunctionNotifyCallExtraActionPedCallCheckerPedShowHelpMessageVehicleTypeGroupvehicleAIExtraAction_574;
using TargetFinder = MG_Liquidator.MG_567_FunctionTypeGroupAIVehiclePedCheckerUIPlayerFinderShowHelpMessagevehiclePedWeaponNotifyCheckerWeaponNotifyFinderPlayerUIvehiclePlayAnimationExtraActionvehicleVehicleNotifyPedNotifyNotifyUIUIvehicleFunctionNotifyPlayAnimation_567Finder;

namespace MG_Liquidator.Tests
{
    public class TargetAITests : IDisposable
    {
        static Ped Me => Game.Player.Character;

        /// <summary>Starts Normal contracts until one's target is found on foot (no rich target in a car);
        /// then the target is unarmed, its profile gets the given extra actions, one second apart, and
        /// there are no guards, squads or bombers.</summary>
        static Ped FindTarget(params ExtraAction[] actions)
        {
            do
            {
                HostRun.Start();
                HostRun.Call(Keys.D2);
                HostRuntime.RunFrames(10);
                Me.Position = LiquidatorMission.TargetLocation;
                for (int i = 0; i < 600 && !TargetFinder.MG_1599_NotifyPedTypeBipPlayAnimationFinderCallvehicleWantedExtraActionShowHelpMessageAIPlayerFinderFunctionCheckerPlayerPedAIvehicleFunctionVehicleNotifyTypeWantedCallExtraActionShowHelpMessageGroupVehicleGroupCheckerPedPedCallChecker_1599Found; i++)
                    HostRuntime.RunFrame();
            } while (Target.Ped.CurrentVehicle != null);
            foreach (Ped p in Guards.MG_1591_CheckerPedWantedPedShowHelpMessagePlayerCallAINotifyGroupUIPlayAnimationvehicleWeaponVehicleTypePlayerAIGroupCallNotifyCheckervehicleNotifyUIGroupWantedWeaponPlayAnimationWantedBipPedShowHelpMessageAIShowHelpMessageUIShowHelpMessage_1591) p.Delete();
            Squads.MG_1183_ExtraActionCheckerPlayAnimationvehicleWantedPlayerShowHelpMessageGroupBipPedTypeAICallVehicleExtraActionTypeAIVehicleVehicleFunctionCheckerFindervehicleUIvehicleShowHelpMessageAIVehicleNotifyUIExtraActionFunctionGroupExtraAction_1183();
            MarkedTargets.ClearMarkedPeds();
            Target.Ped.Weapons.Give(WeaponHash.Unarmed, 0, true, true);
            TargetAI_ExtraActions.activeExtraActions = actions.ToList();
            TargetAI_ExtraActions.extraActionDelay = 1000;
            return Target.Ped;
        }

        static Ped AddGuard()
        {
            Ped guard = Guards.MG_1214_TypeBipCheckerUIFunctionPlayAnimationPedCallExtraActionWantedPedVehicleWeaponGroupBipPlayAnimationBipPlayAnimationShowHelpMessageWantedAICallCallvehicleCallFunctionPlayerFinderUIWeaponGroupPlayAnimationWeaponExtraActionBip_1214(Target.Ped, TargetGroup.RelationshipGroupHash, TargetGroup.PedGroup);
            Guards.MG_1591_CheckerPedWantedPedShowHelpMessagePlayerCallAINotifyGroupUIPlayAnimationvehicleWeaponVehicleTypePlayerAIGroupCallNotifyCheckervehicleNotifyUIGroupWantedWeaponPlayAnimationWantedBipPedShowHelpMessageAIShowHelpMessageUIShowHelpMessage_1591.Add(guard);
            return guard;
        }

        static bool Shown(string text) => HostRuntime.ScreenLines.Any(l => l.Contains(text));

        /// <summary>No script may throw in any of these runs.</summary>
        public void Dispose() => Assert.DoesNotContain("[error]", HostRun.Output.ToString());

        [Fact]
        public void CallCopsReportsThePlayerAfterTheProfileInterval()
        {
            Ped target = FindTarget(ExtraAction.CallCops);
            TargetAI_ExtraActions.extraActionDelay = 20000;
            int foundAt = HostRuntime.GameTime;
            HostRuntime.RunFrames(2);

            var call = Function.Log.First(c => c.Hash == Hash.DISABLE_PLAYER_FIRING && c.Args[0] == target);
            Assert.InRange(call.GameTime - foundAt, 20000, 22100);
            Assert.True(Shown("TARGET IS CALLING THE POLICE"));
            Assert.Equal(2, Game.Player.WantedLevel);
            Assert.Empty(TargetAI_ExtraActions.activeExtraActions);
        }

        [Fact]
        public void CallBackupSendsHelicopterWavesAtThePlayer()
        {
            FindTarget(ExtraAction.CallBackup);
            HostRuntime.RunFrames(2);

            Assert.True(Shown("CALLING REINFORCEMENTS"));
            var helis = HostRuntime.Entities.OfType<Vehicle>().Where(v => v.Model.IsHelicopter).ToList();
            Assert.Equal(HelicopterSquad.WaveCount * 3, helis.Count);
            Assert.All(helis, h => Assert.NotNull(h.AttachedBlip));
            Assert.NotEmpty(HelicopterSquad.Peds);
            Assert.All(HelicopterSquad.Peds, p => Assert.Equal(("Combat", (Entity)Me), (p.Task.Current, p.Task.Target)));
        }

        [Fact]
        public void PhoneHackStunsThePlayer()
        {
            FindTarget(ExtraAction.PhoneHack);
            HostRuntime.RunFrame();

            Assert.True(Shown("HACKING YOUR PHONE"));
            Assert.True(Me.IsBeingStunned);
        }

        [Fact]
        public void CarHackDisablesThePlayersCar()
        {
            FindTarget(ExtraAction.CarHack);
            Vehicle car = World.CreateVehicle(new Model("blista"), Me.Position);
            Me.SetIntoVehicle(car, VehicleSeat.Driver);
            HostRuntime.RunFrames(2);

            Assert.True(Shown("HACKING YOUR CAR"));
            Assert.False(car.IsDriveable);
        }

        [Fact]
        public void RemoteDetonationExplodesTheMarkedBombers()
        {
            FindTarget(ExtraAction.SuicideVest);
            Target.Type = TargetType.Biker;
            Ped bomber = AddGuard();
            Assert.Contains(bomber, MarkedTargets.MarkedPeds);
            HostRuntime.RunFrames(2);

            Assert.True(Shown("REMOTE DETONATION"));
            Assert.True(bomber.IsDead);
            Assert.Empty(MarkedTargets.MarkedPeds);
        }

        static void Hit(Ped ped) => World.ShootSingleBullet(ped.Position, ped.Position + new Vector3(0f, 0f, 0.6f), 1, new WeaponAsset(WeaponHash.Pistol), Me);

        [Fact]
        public void SpottingReasonWeaponWinsOverAggression()
        {
            Ped target = FindTarget();
            target.Task.ClearAllImmediately();
            Me.Weapons.Give(WeaponHash.Pistol, 50, true, true);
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
            Me.Position = target.Position + target.ForwardVector * 22f;
            HostRuntime.RunFrame();
            Assert.False(TargetAI.TargetAlerted);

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
            HostRuntime.RunFrames(2);

            Assert.True(TargetAI.TargetAlerted);
            Assert.Equal(("Combat", (Entity)Me), (guard.Task.Current, guard.Task.Target));
            Assert.Equal(task, target.Task.Current);
            Assert.Equal(behavior == Behavior.Flee, TargetAI.IsFleeing);
        }

        [Fact]
        public void SquadEngagesWithSirensAndBlipsOnceAMemberNoticesThePlayer()
        {
            FindTarget();
            Squads.MG_1650_PlayerGroupBipPedWeaponVehicleAIFunctionTypevehicleUIWantedPedNotifyFinderShowHelpMessagePlayAnimationWeaponPlayerAIShowHelpMessagePlayerUIAIShowHelpMessageBipExtraActionWeaponFinderWeaponNotifyAITypeWeaponAIFunctionPlayer_1650 = 1;
            Squads.MG_1381_vehicleGroupPedNotifyFinderVehicleFunctionPedBipExtraActionTypePlayerAIPlayAnimationShowHelpMessageCallCheckerWeaponPlayerTypeCheckerPlayervehicleAIPlayAnimationvehicleFunctionBipPlayAnimationWeaponShowHelpMessageCheckerCall_1381();
            var squad = Squads.MG_1681_NotifyFinderShowHelpMessageVehicleFunctionCallPedvehiclePlayAnimationExtraActionBipWantedPedCheckerAITypeGroupvehiclevehicleGroupWeaponFunctionBipTypeVehicleVehicleUITypePlayerFunctionNotifyTypeShowHelpMessageWeaponWantedCall_1681;
            Hit(squad[0]);
            HostRuntime.RunFrame();

            Assert.All(squad, p => Assert.Equal(("Combat", (Entity)Me), (p.Task.Current, p.Task.Target)));
            Assert.All(Squads.Vehicles, v => Assert.NotNull(v.AttachedBlip));
            Assert.All(Squads.Vehicles, v => Assert.Contains(Function.Log, c => c.Hash == Hash.SET_VEHICLE_SIREN && c.Args[0] == v));
        }

        [Fact]
        public void BomberGuardExplodesNearThePlayerButNotBesideTheTarget()
        {
            Ped target = FindTarget();
            Target.Type = TargetType.Biker;
            Ped bomber = AddGuard();
            bomber.Position = target.Position + new Vector3(3f, 0f, 0f);
            Me.Position = target.Position + new Vector3(6f, 0f, 0f);
            HostRuntime.RunFrame();
            Assert.True(bomber.IsAlive);

            bomber.Position = Me.Position = target.Position + new Vector3(30f, 0f, 0f);
            HostRuntime.RunFrame();
            Assert.True(bomber.IsDead);
        }

        [Fact]
        public void EjectedOccupantsFleeOnceOutAndStanding()
        {
            Ped target = FindTarget();
            Vehicle car = World.CreateVehicle(new Model("blista"), target.Position + new Vector3(20f, 0f, 0f));
            Ped[] occupants = { car.CreatePedOnSeat(VehicleSeat.Driver, new Model("a_m_y_hipster_01")), car.CreatePedOnSeat(VehicleSeat.RightFront, new Model("a_m_y_hipster_01")) };
            OccupantEjector.EjectOccupants(car);
            HostRuntime.RunFrame();

            Assert.All(occupants, p => Assert.Equal((null, "FleeFrom", (Entity)target), (p.CurrentVehicle, p.Task.Current, p.Task.Target)));
            Assert.False(OccupantEjector.HasPendingPeds);
        }

        [Fact]
        public void BackupCrewAndBombersAreReleasedWhenTheContractEnds()
        {
            Ped target = FindTarget(ExtraAction.CallBackup);
            Target.Type = TargetType.Biker;
            AddGuard();
            HostRuntime.RunFrame();
            Assert.NotEmpty(HelicopterSquad.Peds);
            target.Health = 0;
            HostRuntime.RunFrames(3);

            Assert.False(LiquidatorMission.MissionActive);
            Assert.Empty(HelicopterSquad.Peds);
            Assert.Empty(MarkedTargets.MarkedPeds);
        }
    }
}
