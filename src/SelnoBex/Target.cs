using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;
using Control = GTA.Control;
using MG_Liquidator;

namespace SelnoBex
{
    // 个人信息类
    // Personal Information Class
    internal class Target : Script
    {
        // 成员变量
        // Member variables

        // 目标类型
        // Target type
        public static TargetType Type { get; set; }

        // NPC武器
        // NPC weapon
        public static WeaponLoadout WeaponLevel { get; set; }

        // NPC类型
        // NPC Type
        public static Model TargetModel { get; set; }

        // NPC载具
        // NPC vehicle
        public static TargetVehicleType TargetVehicleType { get; set; }


        // NPC随机武器
        // NPC random weapon
        public static WeaponClass WeaponChoice { get; set; }


        // NPC随机武器
        // NPC random weapon
        public static WeaponHash RandomWeapon { get; set; }

        // NPC命中率
        // NPC hit rate
        public static int Accuracy { get; set; }

        public static Behavior Behavior { get; set; }

        public static Priority Priority { get; set; }

        public static Skill Skill { get; set; }

        public static ArmorLevel ArmorLevel { get; set; }

        public static Alertness Alertness { get; set; }

        // Where the target is placed and where it makes for (TargetGenerator draws both)
        public static Vector3 SpawnLocation { get; set; }

        public static Vector3 EscapeLocation { get; set; }

        // NPC护甲
        // NPC armor
        public static int Armor { get; set; }

        // NPC载具
        // NPC vehicle
        public static Vehicle Vehicle { get; set; }

        // 雷达标记
        // Radar blip
        public static Blip TargetBlip { get; set; }

        // NPC性别
        // NPC gender
        public static Gender Gender { get; set; }

        // 目标NPC
        // Target NPC
        public static Ped Ped { get; set; } = null;

        // 乘客列表
        // Passenger list
        public static List<Ped> Passengers { get; set; } = new List<Ped>();

        // 派发通缉杀手
        // Assign an assassin order
        public static void AssignTarget(Ped ped)
        {
            MG_Log.Write($"Assassination Target Registered: Handle={ped.Handle}, Model={ped.Model.Hash}, Gender={ped.Gender}, IsInVehicle={ped.CurrentVehicle != null}");
            Function.Call(unchecked((Hash)0xF0B67A4DE6AB5F98), PlayerState.Ped);
            Ped = ped;
            Gender = ped.Gender;
            ped.IsPersistent = true;
            TargetGroup.Setup(ped);

            // 获取NPC当前驾驶的车
            // Get the NPC's current vehicle
            if (ped.CurrentVehicle != null)
            {
                // 传入载具
                // Pass the vehicle
                EnemyVehicleTracker.TrackVehicle(ped.CurrentVehicle);
                // Runs before SetupPassengers, which reads ped.CurrentVehicle again;
                // SetTargetVehicle first releases any previously held vehicle and its blip, so one
                // target owns at most one persistent vehicle.
                SetTargetVehicle(ped.CurrentVehicle);
                // Rebuilds Passengers from scratch, so passengers of an earlier target that were
                // not released through Reset are dropped from the list without being released.
                SetupPassengers(ped);
            }
            else
            {
                // 原地徘徊
                // Wander around
                ped.Task.WanderAround(ped.Position, 10f);
            }
            ped.VehicleDrivingFlags = VehicleDrivingFlags.FollowTraffic |
                                      VehicleDrivingFlags.YieldToPeds |
                                      VehicleDrivingFlags.AvoidVehicles |
                                      VehicleDrivingFlags.AvoidEmptyVehicles |
                                      VehicleDrivingFlags.AvoidPeds |
                                      VehicleDrivingFlags.AvoidObjects |
                                      VehicleDrivingFlags.StopAtTrafficLights |
                                      VehicleDrivingFlags.UseBlinkers;

            // 改命中率
            // Change the hit rate
            Ped.Accuracy = Accuracy;

            // 给NPC护甲
            // Give the NPC armor
            Ped.Armor = Armor;

            // Accuracy and Armor are applied before this branch regardless of WeaponLevel, so an
            // unarmed target still gets the configured hit rate and armor.
            if (WeaponLevel.Equals(WeaponLoadout.Heavy))
            {
                Ped.Weapons.Give(GetRandomWeapon(), 50, true, true); // 武器
                Function.Call(Hash.SET_PED_COMBAT_MOVEMENT, ped, (int)CombatMovement.Offensive); // 设置战斗移动方式为2
                Function.Call(Hash.SET_PED_COMBAT_RANGE, ped, (int)CombatRange.Far); // 设置战斗距离为2
                Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, ped, 62, true);
            }
            else if (WeaponLevel.Equals(WeaponLoadout.Light))
            {
                Ped.Weapons.Give(GetRandomWeapon(), 50, true, true); // 武器
                Function.Call(Hash.SET_PED_COMBAT_MOVEMENT, ped, (int)CombatMovement.Defensive); // 设置战斗移动方式为1
                Function.Call(Hash.SET_PED_COMBAT_RANGE, ped, (int)CombatRange.Near); // 设置战斗距离为0
                Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, ped, 54, true);
            }
            else
            {
                Function.Call(Hash.SET_PED_COMBAT_MOVEMENT, ped, (int)CombatMovement.Stationary); // 设置战斗移动方式为0
                Function.Call(Hash.SET_PED_COMBAT_RANGE, ped, (int)CombatRange.Near); // 设置战斗距离为0
                Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, ped, (int)CombatAttributes.IgnoreTrafficWhenDriving, true);
                // Only the unarmed branch turns attribute 5 off, on top of the single attribute
                // the other branches set to true.
                Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, ped, (int)CombatAttributes.CanFightArmedPedsWhenNotArmed, false);
            }
        }

        // NPC驾驶载具
        // NPC drives vehicle
        public static void SetTargetVehicle(Vehicle vehicle)
        {
            // 释放旧载具,并赋值npc驾驶的车
            // Release the old vehicle and assign the vehicle driven by npc
            ReleaseVehicle();
            vehicle.IsPersistent = true;
            Vehicle = vehicle;
        }

        // 删除标记并释放载具
        // Remove the blip and release the vehicle
        public static void ReleaseVehicle()
        {
            // 删除雷达标记
            // Delete the radar blip
            if (TargetBlip != null)
            {
                // TargetBlip is only deleted here, never set to null, so later calls will see a
                // non-null reference to a deleted blip.
                TargetBlip?.Delete();
            }

            // 取消载具的持久状态
            // Clear the vehicle's persistent state
            if (Vehicle != null)
            {
                // The reference goes with the persistence, so AddBlips no longer marks the
                // released vehicle.
                Vehicle.IsPersistent = false;
                Vehicle = null;
            }
        }

        // 清理目标
        // Clean up the target
        public static void Reset()
        {
            if (Ped != null)
            {
                // Cleared before persistence is dropped so the game does not keep running the
                // wander or driving task on a ped it is free to remove.
                Ped.KeepTaskWhenMarkedAsNoLongerNeeded = false;
                Ped.IsPersistent = false;
                // Its map blip goes with it, whichever way the contract ended.
                Ped.AttachedBlip?.Delete();
                // Nulling Ped makes AddBlips skip the target blip until AssignTarget registers a
                // new one.
                Ped = null;
            }

            // 释放载具
            // Release the vehicle
            ReleaseVehicle();

            // Each passenger is handed to PedCleanup before the list is cleared, so the list never
            // holds peds that are still marked persistent by this class after a reset.
            if (Passengers.Any())
            {
                foreach (var item in Passengers)
                {
                    PedCleanup.AddPed(item);
                }

                // 清空NPC列表
                // Clear NPC list
                Passengers.Clear();
            }
        }

        // 给追杀NPC标记
        // Mark the pursuers
        public static void AddBlips()
        {
            // 给载具加标记
            // Add a blip to the vehicle
            if (Vehicle != null && Vehicle.IsAlive && Vehicle.AttachedBlip == null)
            {
                // The vehicle blip is added to EnemyVehicleTracker.VehicleBlips so it is removed with
                // the other tracked blips; the passenger and target blips below are not added there.
                TargetBlip = BlipHelper.CreateBlip(Vehicle, false, (BlipSprite)326, BlipColor.Red);
                EnemyVehicleTracker.VehicleBlips.Add(TargetBlip);
            }

            // 给乘客加标记
            // Add blips to the passengers
            if (Passengers.Any())
            {
                foreach (var item in Passengers)
                {
                    // The AttachedBlip check keeps repeated calls from stacking a second blip on
                    // the same ped, so AddBlips can be called every tick.
                    if (!item.IsDead && item.AttachedBlip == null)
                    {
                        item.AddBlip().Color = (BlipColor)51;
                    }
                }
            }

            // 给npc加标志
            // Add flag to npc
            if (Ped != null && Ped.IsAlive && Ped.AttachedBlip == null)
            {
                // The target's own blip is added last and uses its own sprite and a localized name
                // so it stays distinct from the red vehicle blip and the passenger blips.
                var blip = Ped.AddBlip();
                blip.Sprite = (BlipSprite)434;
                blip.Color = BlipColor.Red;
                blip.IsFriendly = false;
                blip.Name = Localization.Get("TargetName");
            }
        }

        // 设置车内乘客
        // Set up the vehicle's passengers
        private static void SetupPassengers(Ped ped)
        {
            // 获取NPC当前驾驶的载具的所有NPC
            // Get all the NPCs of the NPC's current vehicle
            var occupants = ped.CurrentVehicle.Occupants;
            // A fresh list replaces the old one instead of Clear, so any caller holding the
            // previous list keeps its contents.
            Passengers = new List<Ped>();
            foreach (var occupant in occupants)
            {
                // The target itself is skipped here: it is the group leader, and it was armed and
                // persisted in AssignTarget.
                if (!occupant.Equals(ped))
                {
                    // 将NPC设为不是NoLongerNeeded状态
                    // Set NPC to not NoLongerNeeded state
                    occupant.IsPersistent = true;

                    // 让乘客生活在组中
                    // Let passengers live in the group
                    TargetGroup.PedGroup?.Add(occupant, false);

                    // 将NPC添加到列表中
                    // Add NPC to the list
                    Passengers.Add(occupant);

                    // 乘客随机给枪
                    // Passengers give random guns
                    occupant.Weapons.Give(GetRandomWeapon(), 50, true, true);
                }
            }

            // 判断NPC类型
            // Judgment of NPC type
            if (Type.Equals(TargetType.Biker))
            {
                // Iterates over all occupants, including the target, so for drivers
                // MarkedTargets.AddMarkedPed also marks the target ped itself.
                foreach (var item in occupants)
                {
                    MarkedTargets.AddMarkedPed(item);
                }
            }
        }

        // 获取随机武器的函数
        // Function to get random weapons
        private static WeaponHash GetRandomWeapon()
        {
            // 生成一个随机武器
            // Generate a random weapon
            WeaponHash[] weapons;
            // The pattern guards compare Type against each value in order; any value not listed
            // falls back to the civilian list, the same as Civilian.
            switch (Type)
            {
                case var _ when Type.Equals(TargetType.Civilian):
                    weapons = WeaponLists.CivilianWeapons;
                    break;
                case var _ when Type.Equals(TargetType.Gangster):
                    weapons = WeaponLists.GangsterWeapons;
                    break;
                case var _ when Type.Equals(TargetType.Biker):
                    weapons = WeaponLists.DriverWeapons;
                    break;
                case var _ when Type.Equals(TargetType.Drifter):
                    weapons = WeaponLists.RandomWeapons;
                    break;
                case var _ when Type.Equals(TargetType.Mercenary):
                    weapons = WeaponLists.MilitaryWeapons;
                    break;
                case var _ when Type.Equals(TargetType.Cop):
                    weapons = WeaponLists.PoliceWeapons;
                    break;
                case var _ when Type.Equals(TargetType.Executive):
                    weapons = WeaponLists.SpecialWeapons;
                    break;
                case var _ when Type.Equals(TargetType.Professional):
                    weapons = WeaponLists.EliteWeapons;
                    break;
                default:
                    weapons = WeaponLists.CivilianWeapons;
                    break;
            }
            // Called once per armed ped, so the target and each passenger can get different
            // weapons from the same type list.
            return RandomHelper.RandomElement(weapons);
        }
    }
}
