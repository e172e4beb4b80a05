// Issue 5: arrival, target search and briefing, driven through Main's tick.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;
using SelnoBex;
using Xunit;
namespace MG_Liquidator.Tests
{
    public class TargetSearchTests
    {
        static bool Arrived => TargetFinder.AreaReached;
        static bool Found => TargetFinder.TargetFound;
        static List<Ped> GuardList => Bodyguards.Guards;
        static List<Ped> SquadList => Squads.Members;

        static void StartContract(Keys difficulty)
        {
            HostRun.Start();
            Game.Player.Character.Position = new Vector3(5000f, 0f, 0f); // far from every contract point
            HostRun.Call(difficulty);
            HostRuntime.RunFor(8000);
            Assert.True(LiquidatorMission.MissionActive);
        }

        // The centre of the street block holding the contract point lies under 71 m from it, and
        // the fallback spawn around it falls on the street grid the same way for a given seed.
        static Ped ArriveAtBlockCentre()
        {
            Vector3 t = LiquidatorMission.TargetLocation;
            Ped player = Game.Player.Character;
            player.Position = new Vector3((float)Math.Floor(t.X / 100f) * 100f + 50f, (float)Math.Floor(t.Y / 100f) * 100f + 50f, t.Z);
            return player;
        }

        static Ped RunUntilFound()
        {
            HostRun.Until(() => Found);
            return SelnoBex.Target.Ped;
        }

        [Fact]
        public void ActiveContractEndsInAFoundBriefedTargetWithItsGuards()
        {
            GameState.MinEnemies = 2; // Normal at level 0 draws 0 to 2 guards of a Civilian target
            try
            {
                StartContract(Keys.D2);
                Vector3 point = LiquidatorMission.TargetLocation;
                Ped player = Game.Player.Character;
                player.Position = point + new Vector3(85f, 0f, 0f);
                HostRuntime.RunFor(3000);
                Assert.False(Arrived);
                ArriveAtBlockCentre();
                player.Position += new Vector3(0f, 0f, 40f); // only the ground plane counts
                TargetFinder.Seed = 1; // a spawn with no special event
                Ped target = RunUntilFound();

                Assert.Equal(TargetType.Civilian, SelnoBex.Target.Type);
                Assert.Contains(HostRuntime.Blips, b => b.Entity == target && (int)b.Sprite == 434);
                Assert.False(LiquidatorMission.TargetBlip.Exists());
                Assert.Equal(2, GuardList.Count);
                foreach (Ped guard in GuardList)
                {
                    Assert.Contains(guard.Model.ToString(), PedModelLists.BusinessPedModels.Select(m => m.ToLowerInvariant()));
                    Assert.Contains(guard.Weapons.Current.Hash, WeaponLists.CivilianWeapons);
                    Assert.NotNull(guard.AttachedBlip);
                    Assert.True(guard.Position.DistanceTo(target.Position) < 60f);
                }
                string noun = Localization.Get(target.Gender == Gender.Male ? "Man" : "Woman");
                Assert.Contains("[subtitle] ~g~" + PhoneContactScript.ContactName + Localization.Get("YourTargetIs") + noun + ".", HostRuntime.ScreenLines);
                Assert.Contains(Function.Log, c => c.Hash == Hash.PLAY_PED_AMBIENT_SPEECH_NATIVE);
                Assert.Equal("", player.Task.Animation); // the call is over: phone put away
                Assert.False(AudioPlayer.IsPlaying(0)); // after its clips played out

                HostRuntime.RunFrame(); // TargetChecker now runs each tick
                Assert.StartsWith(Localization.Get("DistanceAbbr"), HostRuntime.LastSubtitle);
            }
            finally { GameState.MinEnemies = 0; }
        }

        [Fact]
        public void EachContractGetsItsSquadsAndANonCivilianBriefingCarriesTheClue()
        {
            for (int contract = 0; contract < 2; contract++)
            {
                StartContract(Keys.D3);
                Statistics.TargetsEliminated = 10; // Hard from level 10 on: one squad wave is certain
                ArriveAtBlockCentre();
                RunUntilFound();

                Assert.NotEmpty(Squads.Vehicles);
                Assert.All(Squads.Vehicles, v => Assert.True(v.Exists()));
                Assert.NotEmpty(SquadList);
                string brief = HostRuntime.ScreenLines.Last(l => l.Contains(Localization.Get("YourTargetIs")));
                if (SelnoBex.Target.Type != TargetType.Civilian)
                    Assert.Contains(Sounds.TypeDescriptionText(), brief);
            }
        }

        [Fact]
        public void AContractCancelledWhileItsGuardsSpawnLeavesTheNextContractToFindItsTarget()
        {
            StartContract(Keys.D3);
            string clue;
            // 49 or 50 guards and a squad wave: they take longer to spawn than the cancel step takes.
            Statistics.TargetsEliminated = 100;
            GameState.MinEnemies = 49;
            try
            {
                ArriveAtBlockCentre();
                HostRun.Until(() => SelnoBex.Target.Ped != null); // picked: its guards and squads spawn
                SelnoBex.Target.Type = TargetType.Cop; // a briefing with a clue
                clue = (SelnoBex.Target.Ped.Gender == Gender.Male ? "DescMale_" : "DescFemale_") + "Police";
                HostRun.Call(Keys.D0);
                Assert.False(LiquidatorMission.MissionActive);
            }
            finally { GameState.MinEnemies = 0; }
            string brief = PhoneContactScript.ContactName + Localization.Get("YourTargetIs");
            HostRun.Until(() => HostRuntime.ScreenLines.Any(l => l.Contains(brief) && l.Contains(Localization.Get(clue))));
            HostRun.Until(() => !PlayerState.DisableCellphone); // the search's briefing is over
            HostRuntime.RunFrame();

            Assert.False(Found);
            Assert.DoesNotContain("[notify] " + Localization.Get("VipTargetSpotted"), HostRuntime.ScreenLines);
            ContractEndTests.NextTarget(Keys.D2);
        }

        // Seeds of the fallback spawn's draws that give these events, the player at a block centre.
        [Theory]
        [InlineData(1, SpecialEvent.None)]
        [InlineData(3, SpecialEvent.Millionaire)]
        [InlineData(7, SpecialEvent.BabaYaga)]
        public void WithNoAmbientPedOneIsSpawnedWithItsEvent(int seed, SpecialEvent expected)
        {
            StartContract(Keys.D2);
            GameState.CurrentSpecialEvent = SpecialEvent.None;
            Ped player = ArriveAtBlockCentre();
            TargetFinder.Seed = seed;
            Assert.Single(HostRuntime.Entities.OfType<Ped>());
            Ped target = RunUntilFound();

            Assert.Equal(expected, GameState.CurrentSpecialEvent);
            if (expected == SpecialEvent.Millionaire)
            {
                Vehicle car = target.CurrentVehicle;
                Assert.Equal("superdiamond", car.Model.ToString());
                Assert.Equal(VehicleColor.PureGold, car.Mods.PrimaryColor);
                Assert.Equal("s_m_y_highsec_01", car.Driver.Model.ToString());
                Assert.Contains(car.Driver, GuardList);
                // The car's blip is the target's: releasing the target's vehicle deletes it, also
                // after a kill, when the distance clean-up keeps the tracked vehicles' blips.
                Blip carBlip = car.AttachedBlip;
                Assert.True(carBlip.Exists());
                SelnoBex.Target.Reset();
                Assert.False(carBlip.Exists());
                // Released, the car is no longer the target's: marking the target again leaves it be.
                SelnoBex.Target.AddBlips();
                Assert.Null(car.AttachedBlip);
                return;
            }
            Vector3 spawn = target.Task.Destination; // it wanders around where it was spawned
            Assert.True(spawn.DistanceTo(player.Position) > 50f);
            Assert.True(World.GetNextPositionOnSidewalk(spawn).DistanceTo(spawn) < 0.01f);
            if (expected == SpecialEvent.BabaYaga) Assert.Equal(1000, target.MaxHealth);
        }

        [Fact]
        public void GuardsWhoseModelFailsToLoadAreLeftOutAndTheTargetInItsCarIsFoundAndAlerted()
        {
            string[] models = PedModelLists.BusinessPedModels, saved = (string[])models.Clone();
            GameState.MinEnemies = 2; // two guards of the Civilian target, at Normal and level 0
            try
            {
                StartContract(Keys.D2);
                Ped player = ArriveAtBlockCentre();
                Vehicle car = World.CreateVehicle(new Model("blista"), player.Position + new Vector3(60f, 0f, 0f));
                Ped driver = car.CreatePedOnSeat(VehicleSeat.Driver, new Model("a_m_y_hipster_01"));
                for (int i = 0; i < models.Length; i++) models[i] = "no_such_model";
                Assert.Same(driver, RunUntilFound());
                Assert.Empty(GuardList);

                TargetAI.TargetAlerted = true; // the guards' orders go out
                HostRuntime.RunFrames(2);
                Assert.DoesNotContain("[error]", HostRun.Output.ToString());
            }
            finally
            {
                Array.Copy(saved, models, saved.Length);
                GameState.MinEnemies = 0;
            }
        }

        [Fact]
        public void MalesComeFirst()
        {
            StartContract(Keys.D2);
            Ped player = ArriveAtBlockCentre();
            World.CreatePed(new Model("a_f_y_tourist_01"), player.Position + new Vector3(60f, 0f, 0f));
            Ped man = World.CreatePed(new Model("a_m_y_hipster_01"), player.Position + new Vector3(0f, 120f, 0f));
            Assert.Same(man, RunUntilFound());
        }

        [Fact]
        public void TheNearestCandidateFrom50mOnIsTaken()
        {
            StartContract(Keys.D2);
            Ped player = ArriveAtBlockCentre();
            World.CreatePed(new Model("a_m_y_hipster_01"), player.Position + new Vector3(40f, 0f, 0f));
            Ped near = World.CreatePed(new Model("a_m_y_hipster_01"), player.Position + new Vector3(0f, -70f, 0f));
            World.CreatePed(new Model("a_m_y_hipster_01"), player.Position + new Vector3(-110f, 0f, 0f));
            Assert.Same(near, RunUntilFound());
        }
    }
}
