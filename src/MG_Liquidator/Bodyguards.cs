/*
 * Spawns, equips and steers a group of armed escorts around the mission target, and releases them
 * when the mission ends. SpawnGuards builds GuardCount guards through CreateGuard. CreateGuard
 * either seats each guard in a vehicle near the target's car or places it on a sidewalk near a
 * target on foot, and ConfigureGuard then sets its stats, group, weapon and combat settings by
 * target type. Once IsSpawned is set, the per-tick handler lets guards watch for the player and
 * herds idle ones back toward the target; once TargetAI.TargetAlerted turns on, it hands out
 * combat or flee tasks a single time instead. The static Guards and Vehicles lists are pruned as
 * entities die or vanish, and Cleanup empties them and resets the flags so a new spawn pass can
 * run.
 */
using System;
using System.Collections.Generic;
using GTA;
using GTA.Native;
using System.Linq;
using GTA.Math;
using System.Drawing;
using System.Windows.Forms;
using SelnoBex;

namespace MG_Liquidator
{
    /// <summary>
    /// All state is static, so every instance the script host creates shares the same guards,
    /// vehicles and counters.
    /// </summary>
    public class Bodyguards : Script
    {
        /// <summary>
        /// Live guard peds. Entries are dropped when they die or stop existing, and every loop that
        /// may remove entries works on a copy made with ToList or ToArray.
        /// </summary>
        public static List<Ped> Guards { get; set; } = new List<Ped>();
        
        /// <summary>
        /// Every vehicle spawned for guards, including fallback vehicles. The target's own vehicle
        /// is never added here; it is only borrowed for seating.
        /// </summary>
        public static List<Vehicle> Vehicles { get; set; } = new List<Vehicle>();
        /// <summary>
        /// Gates both SpawnGuards and the per-tick logic. It is set after a spawn pass even when no
        /// guard was made, and only Cleanup clears it.
        /// </summary>
        public static bool IsSpawned { get; set; } = false;
        /// <summary>
        /// Number of guards a spawn pass tries to create. Zero or less creates none but still marks
        /// the pass as done.
        /// </summary>
        public static int GuardCount { get; set; } = 0;

        /// <summary>
        /// Makes AssignGuardTasks run once per mission: set after the tasks are handed out, cleared
        /// by Cleanup.
        /// </summary>
        private static bool guardTasksAssigned = false;
        /// <summary>
        /// Counts calls to KeepGuardsNearTarget between re-task passes.
        /// </summary>
        private static int followTickCounter = 0;
        /// <summary>
        /// Guards seated by the search in CreateGuard since the last new vehicle was spawned. At 3
        /// the search is skipped and the next vehicle guard gets a new vehicle, which resets the
        /// count to 0. Example with free seats: three guards are seated by the search (0→1→2→3),
        /// and the fourth gets a new vehicle (back to 0).
        /// </summary>
        private static int seatedInVehicleCount = 0;
        /// <summary>
        /// Vehicles that took their third guard as seats. A vehicle is skipped once it is in this
        /// list.
        /// </summary>
        private static List<Vehicle> usedVehicles = new List<Vehicle>();

        public Bodyguards()
        {
            // Hooks OnTick to the host's Tick event, so the logic runs on the script thread each
            // time the host raises it.
            Tick += OnTick;
        }

        /// <summary>
        /// Does nothing until a spawn pass has run. After that it takes one of two modes, chosen by
        /// TargetAI.TargetAlerted. When set, guards get their one-time combat or flee tasks. Otherwise
        /// they are refreshed and herded toward the target. Dead guards are removed in either mode.
        /// </summary>
        private void OnTick(object sender, EventArgs e)
        {
            if (IsSpawned)
            {
                if (TargetAI.TargetAlerted)
                {
                    if (!guardTasksAssigned)
                    {
                        AssignGuardTasks();
                    }
                }
                else
                {
                    UpdateGuards();
                    // Awareness checks run before re-tasking, and neither runs while the target is
                    // alerted.
                    KeepGuardsNearTarget();
                }
                RemoveDeadGuards();
            }
        }

        public static void SpawnGuards()
        {
            // A second call before Cleanup does nothing, so guards are not spawned twice.
            if (!IsSpawned)
            {
                if (GuardCount > 0)
                {
                    MG_Log.Write($"Spawning bodyguards: requested count={GuardCount}");
                    for (int guardIndex = 0; guardIndex < GuardCount; guardIndex++)
                    {
                        // A debug notice on every fifth guard: indices 0, 5 and 10 show 1/N, 6/N
                        // and 11/N.
                        if (guardIndex % 5 == 0 && Settings.DebugMode)
                        {
                            GTA.UI.Notification.Show("Mission Debug: Spawning guard " + (guardIndex + 1).ToString() + "/" + GuardCount.ToString());
                        }
                        // Each CreateGuard call waits inside the script, so the pass blocks this
                        // script for at least 50 ms per guard. It must therefore be called from
                        // script code.
                        var guard = CreateGuard(Target.Ped, TargetGroup.RelationshipGroupHash, TargetGroup.PedGroup);
                        // The guard is added only after it is fully built, and not at all when it
                        // could not be created (its model did not load). The seating search in the
                        // next call sees it among the candidates from then on.
                        if (guard != null) Guards.Add(guard);
                    }
                    MG_Log.Write("Spawning bodyguards completed.");
                }
                IsSpawned = true;
            }
        }

        /// <summary>
        /// Returns a new, configured guard, or null when the ped could not be created. The path it
        /// takes depends on whether the target is in a vehicle at the moment of the call.
        /// </summary>
        public static Ped CreateGuard(Ped targetPed, int relationshipGroupHash, PedGroup pedGroup)
        {
            bool targetInVehicle = targetPed.CurrentVehicle != null;
            string pedModel = GetRandomGuardModel();
            Ped guard;
            if (targetInVehicle)
            {
                // Guards come before the target in the candidate list, so a vehicle already
                // holding a guard is tried before the target's own vehicle.
                List<Ped> candidates = Guards.ToList();
                candidates.Add(targetPed);
                bool needsNewVehicle = true;
                Vehicle vehicle = null;
                // After three searched seatings the search is skipped and a new vehicle is forced.
                if (seatedInVehicleCount < 3)
                {
                    for (int candidateIndex = 0; candidateIndex < candidates.Count; candidateIndex++)
                    {
                        Ped candidate = candidates[candidateIndex];
                        if (candidate.CurrentVehicle != null)
                        {
                            // vehicle keeps the last vehicle looked at even when no seat is found;
                            // in that case needsNewVehicle stays true and the new vehicle replaces
                            // it.
                            vehicle = candidate.CurrentVehicle;
                            // A vehicle that took its third guard is never offered again.
                            if (!usedVehicles.Contains(vehicle))
                            {
                                // The vehicle is retired before its seats are checked. A vehicle
                                // that is full at the third searched guard is therefore retired
                                // too.
                                if (seatedInVehicleCount >= 2)
                                {
                                    usedVehicles.Add(vehicle);
                                }
                                if (VehicleSpawner.HasFreeSeat(vehicle))
                                {
                                    seatedInVehicleCount++;
                                    needsNewVehicle = false;
                                    break;
                                }
                            }
                        }
                    }
                }
                // Reached when the count hit 3, or when every candidate vehicle was retired, full
                // or absent. Resetting the count starts a new group of three searched seatings.
                if (needsNewVehicle)
                {
                    string vehicleModel = GetRandomVehicleModel();
                    vehicle = VehicleSpawner.CreateVehicle(targetPed.Position, 150f, vehicleModel);
                    vehicle.IsPersistent = true;
                    Vehicles.Add(vehicle);
                    seatedInVehicleCount = 0;
                }
                guard = VehicleSpawner.CreatePassenger(vehicle, pedModel);
            }
            else
            {
                Model model = new Model(pedModel);
                // Waits up to 500 ms for the model. If it does not load, CreatePed can return
                // null, and the steps below check guard for null.
                model.Request(500);
                // The spawn point is 15 plus RandomHelper.Next(25) metres from the target in a
                // random direction, moved to the next sidewalk position, with heading 0.
                guard = World.CreatePed(pedModel, World.GetNextPositionOnSidewalk(targetPed.Position.Around(15 + RandomHelper.Next(25))), 0f);
                model.MarkAsNoLongerNeeded();
            }
            // Yields 50 ms to the game before the new ped is configured.
            Script.Wait(50);
            ConfigureGuard(guard, targetPed);
            // A vehicle guard that is not in the target's own vehicle is given a car chase. One
            // that is not in any vehicle first gets a fallback vehicle. A guard that could not be
            // created gets neither.
            if (guard != null && targetInVehicle && !guard.IsInVehicle(targetPed.CurrentVehicle))
            {
                if (guard.CurrentVehicle == null)
                {
                    // The fallback uses one fixed model instead of the target-type lists, and
                    // resets the seating count like any other new vehicle.
                    string fallbackVehicleModel = "NEMESIS";
                    Vehicle fallbackVehicle = VehicleSpawner.CreateVehicle(targetPed.Position, 150f, fallbackVehicleModel);
                    fallbackVehicle.IsPersistent = true;
                    Vehicles.Add(fallbackVehicle);
                    seatedInVehicleCount = 0;
                    guard.SetIntoVehicle(fallbackVehicle, VehicleSeat.Driver);
                }
                // The driver of the guard's vehicle follows the target at speed 60f, keeping the
                // final argument (15) as the distance.
                Function.Call(Hash.TASK_VEHICLE_FOLLOW, guard.CurrentVehicle.Driver, guard.CurrentVehicle, targetPed, 60f, 1074528293, 15);
            }
            return guard;
        }

        /// <summary>
        /// Guards are handed to PedCleanup rather than released here, while vehicles lose their
        /// blip and persistence directly. Both lists are emptied so later ticks and spawns start
        /// fresh.
        /// </summary>
        public static void Cleanup()
        {
            MG_Log.Write("Cleanup: Clearing guards, vehicles and resetting mission state variables.");
            foreach (Ped guard in Guards)
            {
                PedCleanup.AddPed(guard);
            }
            Guards.Clear();
            foreach (Vehicle vehicle in Vehicles)
            {
                if (vehicle.Exists())
                {
                    vehicle.AttachedBlip?.Delete();
                    vehicle.IsPersistent = false;
                    vehicle.MarkAsNoLongerNeeded();
                }
            }
            Vehicles.Clear();
            // Clearing the list lets the same vehicles be offered as seats again in a new
            // mission.
            usedVehicles.Clear();
            followTickCounter = 0;
            guardTasksAssigned = false;
            IsSpawned = false;
        }

        /// <summary>
        /// Puts a blip on each existing, living guard and guard vehicle that has none yet, so
        /// repeated calls do not stack blips. Entries that no longer exist are dropped from the
        /// lists along the way. Vehicle blips are also registered in
        /// EnemyVehicleTracker.VehicleBlips, but guard blips are not.
        /// </summary>
        public static void AddBlips()
        {
            if (Vehicles.Any())
            {
                foreach (Vehicle vehicle in Vehicles.ToList())
                {
                    if (vehicle != null && vehicle.Exists())
                    {
                        if (!vehicle.IsDead && vehicle.AttachedBlip == null)
                        {
                            Blip vehicleBlip = vehicle.AddBlip();
                            vehicleBlip.Sprite = (BlipSprite)326;
                            vehicleBlip.Color = (BlipColor)51;
                            EnemyVehicleTracker.VehicleBlips.Add(vehicleBlip);
                        }
                    }
                    else if (vehicle != null)
                    {
                        Vehicles.Remove(vehicle);
                    }
                }
            }
            if (Guards.Any())
            {
                foreach (Ped guard in Guards.ToList())
                {
                    if (guard != null && guard.Exists())
                    {
                        if (!guard.IsDead && guard.AttachedBlip == null)
                        {
                            Blip guardBlip = guard.AddBlip();
                            guardBlip.Color = (BlipColor)51;
                        }
                    }
                    else if (guard != null)
                    {
                        Guards.Remove(guard);
                    }
                }
            }
        }

        /// <summary>
        /// Passes each living guard to TargetAwareness.CheckSpotted and drops guards that no longer
        /// exist.
        /// </summary>
        private static void UpdateGuards()
        {
            foreach (Ped guard in Guards.ToList())
            {
                if (guard != null && guard.Exists())
                {
                    if (guard.IsAlive)
                    {
                        TargetAwareness.CheckSpotted(guard);
                    }
                }
                else if (guard != null)
                {
                    Guards.Remove(guard);
                }
            }
        }

        /// <summary>
        /// Null guards are ignored, so CreateGuard can call this without checking first.
        /// </summary>
        private static void ConfigureGuard(Ped guard, Ped targetPed)
        {
            if (guard == null)
            {
                return;
            }
            guard.IsPersistent = true;
            // MaxEnemies serves as the difficulty. At 40 or more every guard gets fixed high
            // accuracy, health and armor. Below that a guard gets only a random accuracy from
            // RandomHelper.Next(10, 35) and keeps its default health.
            int difficultyLevel = GameState.MaxEnemies;
            if (difficultyLevel >= 40)
            {
                guard.Accuracy = 80;
                guard.MaxHealth = 200;
                guard.Health = 200;
                guard.Armor = 100;
            }
            else
            {
                guard.Accuracy = RandomHelper.Next(10, 35);
            }
            // Sets prop anchor 0 of the guard to drawable 0, texture 0.
            Function.Call(Hash.SET_PED_PROP_INDEX, guard, 0, 0, 0, 0);
            // Adds the guard to the mission group through the group helper, using the two group
            // values of TargetGroup.
            GroupHelper.SetGroup(guard, targetPed, TargetGroup.RelationshipGroupHash, TargetGroup.GroupHandle);
            Function.Call(Hash.SET_PED_COMBAT_RANGE, guard, (int)CombatRange.Far);
            Function.Call(Hash.SET_PED_COMBAT_MOVEMENT, guard, (int)CombatMovement.Offensive);
            Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, guard, (int)CombatAttributes.AlwaysFight, true);
            guard.VehicleDrivingFlags = (VehicleDrivingFlags)2883621;
            // Gives 50 rounds of a weapon picked by target type, equipped at once.
            guard.Weapons.Give(GetRandomWeapon(), 50, true, true);
            if (Target.Type.Equals(TargetType.Biker))
            {
                MarkedTargets.AddMarkedPed(guard);
            }
            if (Target.Type.Equals(TargetType.Cop))
            {
                Function.Call(unchecked((Hash)(-4970914549772615683L)),
                    guard,
                    true);
            }
        }

        /// <summary>
        /// Runs once per alert. Guards sharing the target's vehicle follow Target.Behavior: only
        /// Fight makes them fight, while Flee, Stay and any other value make them flee from the
        /// player with a duration of -1. Every other guard fights the player.
        /// </summary>
        private static void AssignGuardTasks()
        {
            var player = PlayerState.Ped;
            var target = Target.Ped;
            bool targetInVehicle = target.CurrentVehicle != null;
            Vehicle targetVehicle = null;
            if (targetInVehicle)
            {
                targetVehicle = target.CurrentVehicle;
            }
            foreach (Ped guard in Guards)
            {
                guard.VehicleDrivingFlags = (VehicleDrivingFlags)6;
                if (targetInVehicle)
                {
                    if (guard.IsInVehicle(targetVehicle))
                    {
                        switch (Target.Behavior)
                        {
                            case Behavior.Flee:
                                guard.Task.FleeFrom(player, -1);
                                break;
                            case Behavior.Stay:
                                guard.Task.FleeFrom(player, -1);
                                break;
                            case Behavior.Fight:
                                guard.Task.Combat(player, TaskCombatFlags.None, (TaskThreatResponseFlags)16);
                                break;
                            default:
                                guard.Task.FleeFrom(player, -1);
                                break;
                        }
                    }
                    else
                    {
                        guard.Task.Combat(player, TaskCombatFlags.None, (TaskThreatResponseFlags)16);
                    }
                }
                else
                {
                    guard.Task.Combat(player, TaskCombatFlags.None, (TaskThreatResponseFlags)16);
                }
            }
            guardTasksAssigned = true;
        }

        /// <summary>
        /// Picks the model list by target type. Biker uses worker models, and any unlisted type
        /// falls back to business models, the same as Civilian.
        /// </summary>
        internal static string GetRandomGuardModel()
        {
            string[] models;
            switch (Target.Type)
            {
                case TargetType.Civilian:
                    models = PedModelLists.BusinessPedModels;
                    break;
                case TargetType.Executive:
                    models = PedModelLists.WealthyPedModels;
                    break;
                case TargetType.Biker:
                    models = PedModelLists.WorkerPedModels;
                    break;
                case TargetType.Cop:
                    models = PedModelLists.LawPedModels;
                    break;
                case TargetType.Drifter:
                    models = PedModelLists.CriminalPedModels;
                    break;
                case TargetType.Professional:
                    models = PedModelLists.ContactPedModels;
                    break;
                case TargetType.Mercenary:
                    models = PedModelLists.MilitaryPedModels;
                    break;
                case TargetType.Gangster:
                    models = PedModelLists.GangPedModels;
                    break;
                default:
                    models = PedModelLists.BusinessPedModels;
                    break;
            }
            return RandomHelper.RandomElement(models);
        }

        /// <summary>
        /// Uses the same target-type mapping as GetRandomGuardModel, over the vehicle lists.
        /// </summary>
        private static string GetRandomVehicleModel()
        {
            string[] vehicleModels;
            switch (Target.Type)
            {
                case TargetType.Civilian:
                    vehicleModels = VehicleModelLists.BusinessVehicleModels;
                    break;
                case TargetType.Executive:
                    vehicleModels = VehicleModelLists.WealthyVehicleModels;
                    break;
                case TargetType.Biker:
                    vehicleModels = VehicleModelLists.WorkerVehicleModels;
                    break;
                case TargetType.Cop:
                    vehicleModels = VehicleModelLists.LawVehicleModels;
                    break;
                case TargetType.Drifter:
                    vehicleModels = VehicleModelLists.CriminalVehicleModels;
                    break;
                case TargetType.Professional:
                    vehicleModels = VehicleModelLists.ContactVehicleModels;
                    break;
                case TargetType.Mercenary:
                    vehicleModels = VehicleModelLists.MilitaryVehicleModels;
                    break;
                case TargetType.Gangster:
                    vehicleModels = VehicleModelLists.GangVehicleModels;
                    break;
                default:
                    vehicleModels = VehicleModelLists.BusinessVehicleModels;
                    break;
            }
            return RandomHelper.RandomElement(vehicleModels);
        }

        /// <summary>
        /// Picks the weapon list by target type. Executive draws from the special list, Biker from
        /// the driver list, and unlisted types fall back to the civilian list.
        /// </summary>
        private static WeaponHash GetRandomWeapon()
        {
            WeaponHash[] weapons;
            switch (Target.Type)
            {
                case TargetType.Civilian:
                    weapons = WeaponLists.CivilianWeapons;
                    break;
                case TargetType.Executive:
                    weapons = WeaponLists.SpecialWeapons;
                    break;
                case TargetType.Biker:
                    weapons = WeaponLists.DriverWeapons;
                    break;
                case TargetType.Cop:
                    weapons = WeaponLists.PoliceWeapons;
                    break;
                case TargetType.Drifter:
                    weapons = WeaponLists.RandomWeapons;
                    break;
                case TargetType.Professional:
                    weapons = WeaponLists.EliteWeapons;
                    break;
                case TargetType.Mercenary:
                    weapons = WeaponLists.MilitaryWeapons;
                    break;
                case TargetType.Gangster:
                    weapons = WeaponLists.GangsterWeapons;
                    break;
                default:
                    weapons = WeaponLists.CivilianWeapons;
                    break;
            }
            return RandomHelper.RandomElement(weapons);
        }

        /// <summary>
        /// Dead guards lose their blip and are released to the game, and each one leaves the list
        /// before its persistence is cleared. Guards that no longer exist are only removed from the
        /// list.
        /// </summary>
        private static void RemoveDeadGuards()
        {
            foreach (Ped guard in Guards.ToList())
            {
                if (guard != null && guard.Exists())
                {
                    if (guard.IsDead)
                    {
                        Compatibility.CurrentBlip(guard)?.Delete();
                        Guards.Remove(guard);
                        guard.IsPersistent = false;
                        guard.MarkAsNoLongerNeeded();
                    }
                }
                else if (guard != null)
                {
                    Guards.Remove(guard);
                }
            }
        }

        /// <summary>
        /// Throttled re-tasking: the counter rises on calls 1 to 31, and the 32nd call runs the
        /// pass and resets the counter. Idle guards are therefore checked once every 32 calls.
        /// </summary>
        private static void KeepGuardsNearTarget()
        {
            if (followTickCounter > 30)
            {
                followTickCounter = 0;
                Ped target = Target.Ped;
                foreach (Ped guard in Guards.ToArray())
                {
                    if (guard != null && guard.Exists())
                    {
                        // Only living guards on foot that are standing still are moved, so guards
                        // in vehicles or already moving keep their current task.
                        if (guard.IsAlive && guard.IsOnFoot && !guard.IsRunning && !guard.IsWalking && target != null && target.Exists())
                        {
                            // Distance ignores height. Example: at 30 m the guard runs, at 18 m it
                            // follows the nav mesh, and at 8 m it is left alone. The goal in both
                            // moving cases is a point 5 m from the target.
                            float distance = Vector2.Distance((Vector2)guard.Position, (Vector2)target.Position);
                            if (distance > 25f)
                            {
                                guard.Task.RunTo(target.Position.Around(5f));
                            }
                            else if (distance > 11f)
                            {
                                guard.Task.FollowNavMeshTo(target.Position.Around(5f));
                            }
                        }
                    }
                    else if (guard != null)
                    {
                        Guards.Remove(guard);
                    }
                }
            }
            else
            {
                followTickCounter++;
            }
        }
    }
}
