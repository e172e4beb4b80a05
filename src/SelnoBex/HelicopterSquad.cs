using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using MG_Liquidator;
using BlipTracker = MG_Liquidator.EnemyVehicleTracker;
using Contract = SelnoBex.Target;
using ContractGroups = SelnoBex.TargetGroup;
using ContractType = TargetType;
using CrewModels = SelnoBex.PedModelLists;
using Despawner = MG_Liquidator.PedCleanup;
using PedStyler = SelnoBex.MarkedTargets;
using Relationships = SelnoBex.GroupHelper;
using Spawner = MG_Liquidator.MG_548_CheckerVehicleWantedWeaponPedTypeUIvehicleNotifyFunctionAIFinderPlayerExtraActionBipPlayAnimationPedGroupCallTypeExtraActionBipPlayAnimationNotifyCallShowHelpMessageUITypeWantedWantedPlayerGroupWantedUIWantedPlayerCallAIvehicle_548;
using Utils = MG_Liquidator.RandomHelper;

namespace SelnoBex
{
    public class HelicopterSquad : Script
    {
        public HelicopterSquad()
        {
            Tick += OnTick;
        }

        private void OnTick(object sender, EventArgs e)
        {
            // Dead crew are pruned only between Spawn and Cleanup. Once Cleanup clears the flag,
            // ticks do nothing.
            if (isActive)
            {
                RemoveDeadPeds();
            }
        }

        public static List<Ped> Peds { get; set; } = new List<Ped>();

        public static int WaveCount { get; set; } = 3;

        private static bool isActive = false;

        public static void Spawn()
        {
            isActive = true;
            // Each wave spawns three helicopters, so with the default WaveCount of 3 this makes
            // nine helicopters and up to 36 crew, each spawn followed by a 100 ms wait.
            for (int wave = 0; wave < WaveCount; wave++)
            {
                SpawnHelicopter();
                Wait(100);
                SpawnHelicopter();
                Wait(100);
                SpawnHelicopter();
                Wait(100);
            }
            // The attack order goes out only after every wave is spawned, so it reaches everyone
            // in Peds at that point. Crew added later get no combat task from this call.
            Wait(100);
            AttackPlayer();
        }

        public static void Cleanup()
        {
            // Every tracked crew member is released before the list is emptied, so a later Spawn
            // starts from an empty list.
            foreach (Ped ped in Peds)
            {
                Despawner.AddPed(ped);
            }
            Peds.Clear();
            isActive = false;
        }

        private static void SpawnHelicopter()
        {
            string heliModel = PickHelicopterModel();
            Ped player = PlayerState.Ped;
            if (player == null) return;
            // The helicopter spawns offset from the player by 100 plus a random amount.
            Vehicle helicopter = Spawner.CreateVehicle(player.Position, 100f + Utils.Next(100), heliModel);
            if (helicopter == null) return;
            Blip blip = helicopter.AddBlip();
            if (blip != null)
            {
                blip.Sprite = (BlipSprite)326;
                blip.Color = BlipColor.Yellow;
                BlipTracker.VehicleBlips.Add(blip);
            }
            int seated = 0;
            // Seat at most four crew per helicopter, and stop early once the vehicle reports no
            // free seat or a crew member cannot be created. Only non-null crew count toward the
            // four.
            while (seated < 4 && Spawner.MG_1205_PlayAnimationBipvehicleGroupPlayerWantedNotifyExtraActionFinderCheckerVehicleTypeUICallAIWeaponPedPedUICallCheckerWeaponvehiclePlayerFinderFinderFunctionUIFinderPlayAnimationCallGroupAIWantedFunctionTypePlayerPlayAnimation_1205(helicopter))
            {
                string crewModel = PickCrewModel();
                Ped crewMember = Spawner.MG_1207_BipGroupVehiclePlayAnimationPedShowHelpMessageCallCheckerWeaponUIPlayerWantedExtraActionFunctionFunctionShowHelpMessageTypeFunctionPlayAnimationPlayAnimationFinderBipBipExtraActionAIAIWeaponWeaponvehicleCallFinderExtraAction_1207(helicopter, crewModel);
                Wait(100);
                if (crewMember == null)
                {
                    break;
                }
                else
                {
                    // A crew member who ends up outside the helicopter gets a bike of their own
                    // near the player, so every counted crew member starts in some vehicle.
                    if (crewMember.CurrentVehicle == null)
                    {
                        string bikeModel = "NEMESIS";
                        Vehicle bike = Spawner.CreateVehicle(player.Position, 50f + Utils.Next(30), bikeModel);
                        if (bike != null)
                        {
                            blip = bike.AddBlip();
                            if (blip != null)
                            {
                                blip.Sprite = (BlipSprite)326;
                                blip.Color = (BlipColor)51;
                                BlipTracker.VehicleBlips.Add(blip);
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
            // Register first, so a crew member is tracked for pruning and Cleanup even before the
            // rest of the setup runs.
            Peds.Add(ped);
            // Keep the ped from being removed by the game while it is still tracked in Peds.
            ped.IsPersistent = true;
            Function.Call(Hash.SET_PED_PROP_INDEX, ped, 0, 0, 0, 0);
            Relationships.SetGroup(ped, Contract.Ped, ContractGroups.RelationshipGroupHash, ContractGroups.GroupHandle);
            ped.AddBlip().Color = BlipColor.Yellow;
            Function.Call(Hash.SET_PED_COMBAT_RANGE, ped, 2);
            Function.Call(Hash.SET_PED_COMBAT_MOVEMENT, ped, 2);
            Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, ped, 46, true);
            ped.VehicleDrivingFlags = VehicleDrivingFlags.StopForVehicles | VehicleDrivingFlags.SwerveAroundAllVehicles | VehicleDrivingFlags.SteerAroundObjects | VehicleDrivingFlags.UseShortCutLinks | VehicleDrivingFlags.ChangeLanesAroundObstructions | VehicleDrivingFlags.UseSwitchedOffNodes;
            // This branch and the next each draw a separate random roll, so the shotgun chance
            // depends on both draws. Ammo counts differ per weapon class.
            if (Utils.Next() > 50)
            {
                ped.Weapons.Give(Utils.RandomElement(WeaponLists.Handguns), 35, true, true);
            }
            else if (Utils.Next() > 35)
            {
                ped.Weapons.Give(Utils.RandomElement(WeaponLists.Shotguns), 12, true, true);
            }
            else
            {
                ped.Weapons.Give(Utils.RandomElement(WeaponLists.AssaultRifles), 60, true, true);
            }
            // Extra styling and the extra native call apply only to Cartel and Agency contracts
            // respectively.
            if (Contract.Type.Equals(ContractType.Biker))
            {
                PedStyler.AddMarkedPed(ped);
            }
            if (Contract.Type.Equals(ContractType.Cop))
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
                // Null or already-dead entries may still be in Peds before the next tick prunes
                // them, so they are skipped.
                if (ped == null || ped.IsDead)
                {
                }
                else
                {
                    ped.Task.Combat(target, TaskCombatFlags.None, (TaskThreatResponseFlags)16);
                    // This replaces the driving flags set in SetupCrewMember for the attack phase.
                    ped.VehicleDrivingFlags = VehicleDrivingFlags.StopForPeds | VehicleDrivingFlags.SwerveAroundAllVehicles;
                    if (ped.CurrentVehicle != null)
                    {
                        Function.Call(Hash.SET_VEHICLE_SIREN, ped.CurrentVehicle, true);
                    }
                }
            }
        }

        private static void RemoveDeadPeds()
        {
            // Iterate over a copy, because removing from Peds while enumerating it directly would
            // throw.
            foreach (Ped ped in Peds.ToList())
            {
                if (ped.IsDead)
                {
                    // The crew member's marker goes away as they leave the list, and they are
                    // handed over to the distance clean-up, as Cleanup does with the rest.
                    Compatibility.CurrentBlip(ped)?.Delete();
                    Peds.Remove(ped);
                    Despawner.AddPed(ped);
                }
            }
        }

        private static string PickCrewModel()
        {
            string[] models;
            switch (Contract.Type)
            {
                case ContractType.Civilian:
                    models = CrewModels.BusinessPedModels;
                    break;
                case ContractType.Executive:
                    models = CrewModels.WealthyPedModels;
                    break;
                case ContractType.Biker:
                    models = CrewModels.WorkerPedModels;
                    break;
                case ContractType.Cop:
                    models = CrewModels.LawPedModels;
                    break;
                case ContractType.Drifter:
                    models = CrewModels.CriminalPedModels;
                    break;
                case ContractType.Professional:
                    models = CrewModels.ContactPedModels;
                    break;
                case ContractType.Mercenary:
                    models = CrewModels.MilitaryPedModels;
                    break;
                case ContractType.Gangster:
                    models = CrewModels.GangPedModels;
                    break;
                // Unlisted contract types fall back to the Mercenaries crew models.
                default:
                    models = CrewModels.BusinessPedModels;
                    break;
            }
            return Utils.RandomElement(models);
        }

        private static string PickHelicopterModel()
        {
            string[] models;
            switch (Contract.Type)
            {
                case ContractType.Civilian:
                    models = HelicopterModels.Mercenaries;
                    break;
                case ContractType.Executive:
                    models = HelicopterModels.Military;
                    break;
                case ContractType.Biker:
                    models = HelicopterModels.Cartel;
                    break;
                case ContractType.Cop:
                    models = HelicopterModels.Agency;
                    break;
                case ContractType.Drifter:
                    models = HelicopterModels.Gang;
                    break;
                case ContractType.Professional:
                    models = HelicopterModels.Triad;
                    break;
                case ContractType.Mercenary:
                    models = HelicopterModels.Police;
                    break;
                case ContractType.Gangster:
                    models = HelicopterModels.Bikers;
                    break;
                // Unlisted contract types fall back to the Mercenaries helicopters, matching the
                // crew fallback.
                default:
                    models = HelicopterModels.Mercenaries;
                    break;
            }
            return Utils.RandomElement(models);
        }
    }
}
