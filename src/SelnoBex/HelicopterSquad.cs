/*
 * Spawns waves of hostile helicopters with armed crews around the player, sends them into combat,
 * and tracks the crews until they die or are cleaned up. Spawn builds each helicopter through
 * SpawnHelicopter, which seats crew and passes each one through SetupCrewMember into the shared
 * static Peds list. AttackPlayer tasks the whole list only after every wave is built. The static
 * isActive flag is set by Spawn and cleared by Cleanup, so the per-tick handler drops dead crew
 * only while a squad exists. Crew models, helicopter models and some extra setup all depend on
 * Target.Type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using MG_Liquidator;

namespace SelnoBex
{
    public class HelicopterSquad : Script
    {
        public HelicopterSquad()
        {
            // Tick runs OnTick on each script frame, and every piece of state it reads is static,
            // so calls to Spawn and Cleanup change what it does.
            Tick += OnTick;
        }

        private void OnTick(object sender, EventArgs e)
        {
            if (isActive)
            {
                RemoveDeadPeds();
            }
        }

        /// <summary>
        /// Holds every crew member set up by SetupCrewMember, whether aboard a helicopter or a
        /// bike; RemoveDeadPeds prunes it and Cleanup empties it.
        /// </summary>
        public static List<Ped> Peds { get; set; } = new List<Ped>();

        /// <summary>
        /// Each wave tries three helicopters, so the default of 3 tries nine helicopters and up to
        /// 36 crew.
        /// </summary>
        public static int WaveCount { get; set; } = 3;

        private static bool isActive = false;

        public static void Spawn()
        {
            isActive = true;
            // A helicopter that fails to spawn is skipped without a retry, so fewer than three per
            // wave can appear.
            for (int wave = 0; wave < WaveCount; wave++)
            {
                SpawnHelicopter();
                Wait(100);
                SpawnHelicopter();
                Wait(100);
                SpawnHelicopter();
                Wait(100);
            }
            // Combat orders are given once, after all waves, so only crew already in Peds at this
            // point are tasked; anyone added later is not.
            Wait(100);
            AttackPlayer();
        }

        public static void Cleanup()
        {
            // Each tracked ped is handed to PedCleanup before the list is cleared and isActive is
            // reset, which stops OnTick from pruning.
            foreach (Ped ped in Peds)
            {
                PedCleanup.AddPed(ped);
            }
            Peds.Clear();
            isActive = false;
        }

        private static void SpawnHelicopter()
        {
            string heliModel = PickHelicopterModel();
            Ped player = PlayerState.Ped;
            // With no player ped nothing is created, because the player position is the base for
            // every spawn call below.
            if (player == null) return;
            // The second argument is 100 plus RandomHelper.Next(100), so it varies from one
            // helicopter to the next.
            Vehicle helicopter = VehicleSpawner.CreateVehicle(player.Position, 100f + RandomHelper.Next(100), heliModel);
            if (helicopter == null) return;
            Blip blip = helicopter.AddBlip();
            if (blip != null)
            {
                blip.Sprite = (BlipSprite)326;
                blip.Color = BlipColor.Yellow;
                EnemyVehicleTracker.VehicleBlips.Add(blip);
            }
            int seated = 0;
            // Seat at most four crew per helicopter, and stop early once the vehicle reports no
            // free seat or a crew member cannot be created. Only non-null crew count toward the
            // four.
            while (seated < 4 && VehicleSpawner.HasFreeSeat(helicopter))
            {
                Ped crewMember = VehicleSpawner.CreatePassenger(helicopter, PickCrewModel());
                // The pause runs before the null check, so a failed creation still costs one pause
                // before the loop ends.
                Wait(100);
                if (crewMember == null)
                {
                    break;
                }
                else
                {
                    // A crew member who ends up outside the helicopter gets a NEMESIS bike,
                    // created with 50 plus a random part, and is put in its driver seat; if the
                    // bike can't be made, they stay on foot but are still set up and counted.
                    if (crewMember.CurrentVehicle == null)
                    {
                        Vehicle bike = VehicleSpawner.CreateVehicle(player.Position, 50f + RandomHelper.Next(30), "NEMESIS");
                        if (bike != null)
                        {
                            blip = bike.AddBlip();
                            if (blip != null)
                            {
                                blip.Sprite = (BlipSprite)326;
                                blip.Color = (BlipColor)51;
                                EnemyVehicleTracker.VehicleBlips.Add(blip);
                            }
                            crewMember.SetIntoVehicle(bike, VehicleSeat.Driver);
                        }
                    }
                    SetupCrewMember(crewMember);
                    seated++;
                }
            }
        }

        private static void SetupCrewMember(Ped ped)
        {
            // The ped is added to Peds first so that AttackPlayer, OnTick and Cleanup all reach
            // it; IsPersistent keeps the game from removing it while it is tracked.
            Peds.Add(ped);
            ped.IsPersistent = true;
            Function.Call(Hash.SET_PED_PROP_INDEX, ped, 0, 0, 0, 0);
            GroupHelper.SetGroup(ped, Target.Ped, TargetGroup.RelationshipGroupHash, TargetGroup.GroupHandle);
            ped.AddBlip().Color = BlipColor.Yellow;
            Function.Call(Hash.SET_PED_COMBAT_RANGE, ped, (int)CombatRange.Far);
            Function.Call(Hash.SET_PED_COMBAT_MOVEMENT, ped, (int)CombatMovement.Offensive);
            Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, ped, (int)CombatAttributes.AlwaysFight, true);
            ped.VehicleDrivingFlags = VehicleDrivingFlags.StopForVehicles | VehicleDrivingFlags.SwerveAroundAllVehicles | VehicleDrivingFlags.SteerAroundObjects | VehicleDrivingFlags.UseShortCutLinks | VehicleDrivingFlags.ChangeLanesAroundObstructions | VehicleDrivingFlags.UseSwitchedOffNodes;
            // Two separate draws choose the weapon: a first value above 50 gives a handgun with 35
            // rounds, otherwise a second value above 35 gives a shotgun with 12, otherwise an
            // assault rifle with 60.
            if (RandomHelper.Next() > 50)
            {
                ped.Weapons.Give(RandomHelper.RandomElement(WeaponLists.Handguns), 35, true, true);
            }
            else if (RandomHelper.Next() > 35)
            {
                ped.Weapons.Give(RandomHelper.RandomElement(WeaponLists.Shotguns), 12, true, true);
            }
            else
            {
                ped.Weapons.Give(RandomHelper.RandomElement(WeaponLists.AssaultRifles), 60, true, true);
            }
            // The marking for MarkedTargets and the extra native call apply only to Cartel and
            // Agency contracts respectively.
            if (Target.Type.Equals(TargetType.Biker))
            {
                MarkedTargets.AddMarkedPed(ped);
            }
            if (Target.Type.Equals(TargetType.Cop))
            {
                Function.Call((Hash)0xBB03C38DD3FB7FFD, ped, true);
            }
        }

        private static void AttackPlayer()
        {
            Ped target = PlayerState.Ped;
            if (target == null) return;
            foreach (Ped ped in Peds)
            {
                // Null or dead peds are skipped but left in the list; RemoveDeadPeds takes the
                // dead ones out on a later tick.
                if (ped == null || ped.IsDead)
                {
                }
                else
                {
                    ped.Task.Combat(target, TaskCombatFlags.None, (TaskThreatResponseFlags)16);
                    // These flags replace the driving flags set in SetupCrewMember.
                    ped.VehicleDrivingFlags = VehicleDrivingFlags.StopForPeds | VehicleDrivingFlags.SwerveAroundAllVehicles;
                    if (ped.CurrentVehicle != null)
                    {
                        // The siren is turned on for whatever vehicle the ped is in, whether the
                        // helicopter or a bike.
                        Function.Call(Hash.SET_VEHICLE_SIREN, ped.CurrentVehicle, true);
                    }
                }
            }
        }

        private static void RemoveDeadPeds()
        {
            // Iterating a copy lets Peds.Remove run inside the loop, since removing from the list
            // being enumerated would throw InvalidOperationException.
            foreach (Ped ped in Peds.ToList())
            {
                if (ped.IsDead)
                {
                    // The crew member's marker goes away as they leave the list, and they are
                    // handed over to the distance clean-up, as Cleanup does with the rest.
                    Compatibility.CurrentBlip(ped)?.Delete();
                    Peds.Remove(ped);
                    PedCleanup.AddPed(ped);
                }
            }
        }

        private static string PickCrewModel()
        {
            string[] models;
            // Each target type maps to one crew model list, and any unlisted type falls back to
            // the business list, as Civilian does.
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

        private static string PickHelicopterModel()
        {
            string[] models;
            // Each target type maps to one helicopter model list, and any unlisted type falls back
            // to Mercenaries, the same list Civilian gets.
            switch (Target.Type)
            {
                case TargetType.Civilian:
                    models = HelicopterModels.Mercenaries;
                    break;
                case TargetType.Executive:
                    models = HelicopterModels.Military;
                    break;
                case TargetType.Biker:
                    models = HelicopterModels.Cartel;
                    break;
                case TargetType.Cop:
                    models = HelicopterModels.Agency;
                    break;
                case TargetType.Drifter:
                    models = HelicopterModels.Gang;
                    break;
                case TargetType.Professional:
                    models = HelicopterModels.Triad;
                    break;
                case TargetType.Mercenary:
                    models = HelicopterModels.Police;
                    break;
                case TargetType.Gangster:
                    models = HelicopterModels.Bikers;
                    break;
                default:
                    models = HelicopterModels.Mercenaries;
                    break;
            }
            return RandomHelper.RandomElement(models);
        }
    }
}
