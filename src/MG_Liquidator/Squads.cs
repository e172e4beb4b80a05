using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;
using SelnoBex;

namespace MG_Liquidator
{
    public class Squads : Script
    {
        private const int SquadDrivingStyle = 2883621;
        private const int CombatDrivingStyle = 6;
        private const int CombatThreatResponse = 16;

        public Squads()
        {
            Tick += OnTick;
        }

        private void OnTick(object sender, EventArgs e)
        {
            // Nothing runs until SpawnSquads has spawned the squads. Cleanup of lost members runs
            // every tick while active, even after the player is engaged.
            if (IsSpawned)
            {
                // The spotting check stops once the player is engaged, because all units are
                // already in combat.
                if (!_playerEngaged)
                {
                    if (TargetAI.TargetAlerted)
                    {
                        EngagePlayer();
                    }
                    else
                    {
                        CheckForSpottedPlayer();
                    }
                }

                RemoveLostSquadMembers();
            }
        }

        public static void SpawnSquads()
        {
            // This guard makes repeated calls do nothing until Cleanup clears the flag, so squads
            // are not stacked.
            if (!IsSpawned)
            {
                // When the count is zero or negative, nothing spawns, but the flag below is still
                // set. OnTick then runs with an empty roster until Cleanup resets it.
                if (WaveCount > 0)
                {
                    for (var wave = 0;
                        wave < WaveCount;
                        wave++)
                    {
                        // Each wave adds one template squad vehicle and two transports. For
                        // example, a value of 2 gives six vehicles.
                        SpawnSquadVehicle();
                        SpawnSwatTransport();
                        SpawnSwatTransportWhileSeatsFree();
                    }
                }

                // Blips are reset before the flag is raised, so the next engagement marks the
                // newly spawned units.
                _blipsAdded = false;
                IsSpawned = true;
            }
        }

        public static void Cleanup()
        {
            // Each ped is handed to PedCleanup.AddPed before the list is cleared. Clearing first
            // would leave no references to pass.
            foreach (Ped ped in Members)
            {
                PedCleanup.AddPed(ped);
            }
            Members
                .Clear();

            // Vehicles are only dropped from the list here; nothing in this method acts on them in
            // the world.
            if (Vehicles.Any())
            {
                Vehicles.Clear();
            }

            // Resetting all three flags lets the next SpawnSquads call spawn a fresh squad with a
            // new leader and fresh spotting.
            _groupLeaderAssigned = false;
            _playerEngaged = false;
            IsSpawned = false;
        }

        private static void
            SpawnSquadVehicle()
        {
            var squadModels = GetRandomSquadTemplate();
            var vehicleSpawned = false;
            Vehicle squadVehicle = null;

            foreach (var model in squadModels)
            {
                if (!vehicleSpawned)
                {
                    // The first model in a template is the vehicle and every later model is a crew
                    // member seated in it. This makes the order of the template significant. The
                    // spawn point is the player's position shifted by 200 plus the value from
                    // RandomHelper.Next(100).
                    squadVehicle = VehicleSpawner.CreateVehicle(PlayerState.Ped.Position,
                        200f + RandomHelper.Next(100), model);
                    Vehicles.Add(squadVehicle);
                    vehicleSpawned = true;
                }
                else
                {
                    var squadMember = VehicleSpawner.CreatePassenger(squadVehicle, model);
                    // Only the first crew member created since the last reset becomes the group
                    // leader. Later squads join the same group until Cleanup clears the flag.
                    if (!_groupLeaderAssigned)
                    {
                        GhostTeamGroup.Initialize(
                            squadMember);
                        _groupLeaderAssigned = true;
                    }

                    // Script.Wait pauses this script for 100 ms between crew members. A full spawn
                    // therefore takes about 100 ms per member, which is 2 s for a wave of one
                    // 4-member squad plus two 4-trooper transports, if the squad has four members
                    // and both transports fill.
                    Script.Wait(100);
                    SetupSquadMember(
                        squadMember);
                }
            }

            // The follow task goes to whichever ped sits in the driver seat. The seating order in
            // VehicleSpawner.CreatePassenger decides who that is.
            Function.Call(Hash.TASK_VEHICLE_FOLLOW, squadVehicle.Driver, squadVehicle,
                Target.Ped,
                20f, 786603, 100);
        }

        private static void SpawnSwatTransport()
        {
            var transportModel = RandomHelper.RandomElement(SquadLists.SwatTransports.ToList());

            var swatModel = "S_M_Y_SWAT_01";

            var swatTransportVehicle = VehicleSpawner.CreateVehicle(PlayerState.Ped.Position,
                200f + RandomHelper.Next(100), transportModel);
            Vehicles.Add(swatTransportVehicle);

            // Exactly four troopers are requested here without checking for free seats. The
            // variant below stops early instead.
            for (var count = 0; count < 4; count++)
            {
                var swatTrooper = VehicleSpawner.CreatePassenger(swatTransportVehicle, swatModel);
                Script.Wait(100);
                SetupSquadMember(
                    swatTrooper);
            }

            Function.Call(Hash.TASK_VEHICLE_FOLLOW, swatTransportVehicle.Driver,
                swatTransportVehicle,
                Target.Ped,
                20f, 786603, 100);
        }


        private static void SpawnSwatTransportWhileSeatsFree()
        {
            var transportModel = RandomHelper.RandomElement(SquadLists.SwatTransports.ToList());

            var swatModel = "S_M_Y_SWAT_01";

            var swatTransportVehicle = VehicleSpawner.CreateVehicle(PlayerState.Ped.Position,
                200f + RandomHelper.Next(100), transportModel);
            Vehicles.Add(swatTransportVehicle);

            var count = 0;
            // This loop adds at most four troopers and stops as soon as VehicleSpawner.HasFreeSeat
            // reports the transport has no room. It can therefore end with fewer than four.
            while (count < 4 && VehicleSpawner.HasFreeSeat(swatTransportVehicle))
            {
                var swatTrooper = VehicleSpawner.CreatePassenger(swatTransportVehicle, swatModel);
                Script.Wait(100);
                SetupSquadMember(
                    swatTrooper);
                count++;
            }

            Function.Call(Hash.TASK_VEHICLE_FOLLOW, swatTransportVehicle.Driver,
                swatTransportVehicle,
                Target.Ped,
                20f, 786603, 100);
        }

        private static string[] GetRandomSquadTemplate()
        {
            // Each call picks one whole template, so the vehicle and its crew always come from the
            // same entry.
            return RandomHelper
                .RandomElement(_squadTemplates);
        }

        private static void CheckForSpottedPlayer()
        {
            foreach (Ped ped in Members)
            {
                // Dead members cannot trigger engagement. Any living member passing
                // TargetAwareness.HasNoticedPlayer is enough.
                if (ped.IsAlive && TargetAwareness.HasNoticedPlayer(ped))
                {
                    EngagePlayer();
                }
            }
        }

        private static void SetupSquadMember(
            Ped squadMember)
        {
            // Null results from VehicleSpawner.CreatePassenger are skipped and never tracked.
            // Everything below assumes a valid ped.
            if (squadMember ==
                null)
                return;
            // Persistence keeps the game from cleaning the ped up on its own. Removal is left to
            // RemoveLostSquadMembers and Cleanup.
            squadMember
                .IsPersistent = true;
            Function.Call(Hash.SET_PED_PROP_INDEX,
                squadMember,
                0, 0, 0, 0);
            squadMember
                .Armor = 100;
            // Accuracy is drawn from RandomHelper.Next(40, 50) for each member, so squads differ
            // slightly.
            squadMember.Accuracy = RandomHelper.Next(40, 50);
            squadMember
                    .CanSufferCriticalHits =
                false;
            GroupHelper
                    .SetGroup(
                        squadMember,
                        GhostTeamGroup
                            .Leader,
                        GhostTeamGroup
                            .RelationshipGroupHash,
                        GhostTeamGroup
                            .GroupHandle);
            Function.Call(Hash.SET_PED_COMBAT_RANGE,
                squadMember,
                (int)CombatRange.Far);
            Function.Call(Hash.SET_PED_COMBAT_MOVEMENT,
                squadMember,
                (int)CombatMovement.Offensive);
            Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES,
                squadMember,
                (int)CombatAttributes.AlwaysFight, true);
            Function.Call(Hash.SET_PED_AS_COP,
                squadMember,
                true);
            // This style is used while approaching. EngagePlayer swaps it for CombatDrivingStyle.
            squadMember
                .VehicleDrivingFlags = (VehicleDrivingFlags)SquadDrivingStyle;

            GiveSquadWeapons(
                squadMember);

            // Members are added only after full setup, so every tracked ped has its weapons, flags
            // and group settings applied.
            Members
                .Add(squadMember);
        }

        private static void
            EngagePlayer()
        {
            var playerEntity = PlayerState
                .Ped;

            // This can run more than once while one spotting pass is underway, because
            // CheckForSpottedPlayer keeps looping after the first hit. Reissuing the tasks does no
            // harm, and the blips are still added only once because of _blipsAdded.
            foreach (Ped ped in Members)
            {
                // Every tracked ped is retasked, including ones that never spotted the player, so
                // a single sighting turns the whole squad hostile.
                ped.Task.Combat(playerEntity, TaskCombatFlags.None,
                    (TaskThreatResponseFlags)CombatThreatResponse);
                ped.VehicleDrivingFlags = (VehicleDrivingFlags)CombatDrivingStyle;
                // The siren is only set for members who are in a vehicle when they engage. Members
                // already on foot are skipped.
                if (ped.CurrentVehicle != null)
                {
                    Function.Call(Hash.SET_VEHICLE_SIREN, ped.CurrentVehicle, true);
                }
            }

            // Setting this stops OnTick from polling for sightings again. Only Cleanup clears it.
            _playerEngaged =
                true;

            AddSquadBlips();
        }

        private static void
            RemoveLostSquadMembers()
        {
            // The loop runs over a copy because Remove changes the live list during iteration.
            // Removing from the list directly would throw an InvalidOperationException.
            foreach (Ped ped in
                     Members
                         .ToList())
            {
                // Peds that still exist stay tracked while alive. Dead ones have their blip
                // deleted before removal, so no marker is left on the map.
                if ((ped != null) && ped.Exists())
                {
                    if (ped.IsDead)
                    {
                        if (Compatibility.CurrentBlip(ped) != null)
                        {
                            Compatibility.CurrentBlip(ped)?.Delete();
                        }

                        Members
                            .Remove(ped);
                    }
                }
                else if (ped != null)
                {
                    Members
                        .Remove(ped);
                }
            }
        }

        private static void
            GiveSquadWeapons(
                Ped squadMember)
        {
            // The same index picks both the weapon set and its component set. Entry n of
            // _weaponTemplates must therefore line up with entry n of _weaponComponentTemplates.
            // The index must stay below Length, so RandomHelper.Next has to treat its upper bound
            // as exclusive here.
            var templateIndex =
                RandomHelper
                    .Next(
                        0,
                        _weaponTemplates
                            .Length);

            var squadWeaponTemplate =
                _weaponTemplates
                    [templateIndex];
            var squadComponentsTemplate =
                _weaponComponentTemplates
                    [templateIndex];

            // Each template holds at least two entries, in the order primary then secondary, and
            // the component sets use the same order.
            var primaryWeapon = squadWeaponTemplate[0];
            var primaryComponents = squadComponentsTemplate[0];
            var secondaryWeapon = squadWeaponTemplate[1];
            var secondaryComponents = squadComponentsTemplate[1];

            // The final true equips the weapon, which makes Weapons.Current the weapon just given.
            // The component loop below relies on that, so each Give must come before its loop. The
            // primary gets 50 rounds.
            squadMember
                .Weapons
                .Give(primaryWeapon, 50, true,
                    true);
            foreach (var component in primaryComponents)
            {
                Compatibility.SetComponent(
                    squadMember
                        .Weapons.Current, component, true);
            }

            // The secondary is given last with 90 rounds and becomes the equipped weapon. Its
            // components then go onto it and not onto the primary.
            squadMember
                .Weapons
                .Give(secondaryWeapon, 90, true,
                    true);
            foreach (var component in secondaryComponents)
            {
                Compatibility.SetComponent(
                    squadMember
                        .Weapons.Current, component, true);
            }
        }

        private static void
            AddSquadBlips()
        {
            // Blips are added at most once per spawn, until SpawnSquads resets the flag for the
            // next spawn.
            if (_blipsAdded)
                return;

            _blipsAdded =
                true;

            foreach (var squadVehicle in Vehicles)
            {
                if (squadVehicle != null && squadVehicle.Exists() && squadVehicle.IsAlive)
                {
                    // Blips go only on vehicles that still exist and are intact when the player is
                    // engaged. Vehicles destroyed before then get no marker.
                    var vehicleBlip = squadVehicle.AddBlip();

                    vehicleBlip.Sprite = (BlipSprite)326;
                    vehicleBlip.Color = (BlipColor)50;

                    // Vehicle blips are collected in EnemyVehicleTracker.VehicleBlips. Member blips
                    // are not collected; they are found again through Compatibility.CurrentBlip
                    // when the member dies.
                    EnemyVehicleTracker
                        .VehicleBlips
                            .Add(vehicleBlip);
                }
            }

            foreach (var squadMember in Members)
            {
                // Only living members get a marker. Members added after this call get none until
                // the next spawn.
                if (squadMember != null && squadMember.Exists() && squadMember.IsAlive)
                {
                    var memberBlip = squadMember.AddBlip();

                    memberBlip.Sprite = (BlipSprite)484;
                    memberBlip.Color = (BlipColor)58;
                }
            }
        }


        /// <summary>
        /// The roster of live squad members. Spotting, engagement, blips and cleanup all read it.
        /// Only SetupSquadMember adds to it.
        /// </summary>
        public static List<Ped> Members { get; set; } = new List<Ped>();

        public static List<Vehicle> Vehicles { get; set; } = new List<Vehicle>();

        /// <summary>
        /// True from spawn until Cleanup. It gates both OnTick and SpawnSquads.
        /// </summary>
        public static bool
            IsSpawned { get; set; } =
                false;

        /// <summary>
        /// The number of spawn waves SpawnSquads runs.
        /// </summary>
        public static int
            WaveCount { get; set; } = 0;

        private static bool
            _blipsAdded =
                false;

        private static bool
            _playerEngaged =
                false;

        private static bool
            _groupLeaderAssigned =
                false;

        /// <summary>
        /// Entries are string arrays whose first element is the vehicle model and whose remaining
        /// elements are crew models.
        /// </summary>
        private static List<string[]> _squadTemplates = new List<string[]>
        {
            SquadLists
                .FibAgents,
            SquadLists
                .FibSwat,
            SquadLists
                .PoliceOfficers,
            SquadLists
                .SheriffDeputies,
            SquadLists
                .ParkRangers,
            SquadLists
                .Marines,
            SquadLists
                .BlackOps,
            SquadLists
                .SecurityAgents
        };


        private static WeaponHash[][] _weaponTemplates = new[]
        {
            SquadLists
                .CarbineSet,
            SquadLists
                .SmgSet,
            SquadLists
                .ShotgunSet
        };

        /// <summary>
        /// This table is indexed in parallel with _weaponTemplates; entry n supplies the components
        /// for weapon set n.
        /// </summary>
        private static GTA.WeaponComponentHash[][][] _weaponComponentTemplates = new[]
        {
            SquadLists
                .CarbineSetComponents,
            SquadLists
                .SmgSetComponents,
            SquadLists
                .ShotgunSetComponents
        };
    }
}
