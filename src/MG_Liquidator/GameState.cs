/*
 * Holds the mod's shared progression and contract state as static members and turns the saved
 * level from Statistics into random spawn numbers for each contract. GetEnemyCount,
 * GetVehicleCount and GetTargetCount each work out a Current* cap from the level, clamp it to the
 * matching Max* setting and then draw a count. Those cap fields keep their value between calls.
 * PickContractType builds a weighted list of target kinds, gated by the *MinLevel thresholds.
 * AddExperience raises XP and lowers HeatLevel.
 */
using GTA;
using GTA.UI;
using System;
using System.Collections.Generic;
using System.Linq;

using SelnoBex;

namespace MG_Liquidator
{
    public static class GameState
    {
        /// <summary>
        /// The checks run from the highest rank down and use strict comparisons, so exactly 1000 XP
        /// gives Enforcer and 1001 gives Professional.
        /// </summary>
        public static string GetRankName()
        {
            if (Experience > 5000) return Localization.Get("RankLegend");
            if (Experience > 2500) return Localization.Get("RankMaster");
            if (Experience > 1000) return Localization.Get("RankProfessional");
            if (Experience > 300)  return Localization.Get("RankEnforcer");
            return Localization.Get("RankRookie");
        }

        public static void AddExperience(int amount)
        {
            Experience += amount;
            MG_Log.Write($"AddExperience: +{amount} XP. Total XP={Experience}, Rank={GetRankName()}");

            // Refroidissement naturel à chaque palier de 100 XP franchi
            for (int step = (Experience - amount) / 100; step < Experience / 100; step++)
            {
                // The loop runs once for each multiple of 100 crossed. From 250 XP, adding 180
                // gives 430, so the steps run from 2 to 3 and heat falls by 10, never below 0. A
                // zero or negative amount runs no steps.
                HeatLevel = Math.Max(0f, HeatLevel - 5f);
            }
        }

        /// <summary>
        /// Besides capping enemy counts, this value also decides whether PickContractType applies
        /// level gating (below 40) and is reported as Notoriety.
        /// </summary>
        public static int MaxEnemies { get; set; } = 25;
        public static int MaxVehicles { get; set; } = 3;
        public static int MaxVehicleChance { get; set; } = 25;
        public static int MaxTargets { get; set; } = 5;
        public static bool AllTypesUnlocked { get; set; } = false;
        /// <summary>
        /// These thresholds are compared with Statistics.Level in PickContractType. Each gates one
        /// kind, for example ArmedMinLevel gates Cop and CartelMinLevel gates Biker.
        /// </summary>
        public static int GangMinLevel { get; set; } = 5;
        public static int ArmedMinLevel { get; set; } = 10;
        public static int BodyguardsMinLevel { get; set; } = 15;
        public static int ConvoyMinLevel { get; set; } = 20;
        public static int MilitaryMinLevel { get; set; } = 25;
        public static int CartelMinLevel { get; set; } = 30;
        public static int BossMinLevel { get; set; } = 35;

        public static int GetEnemyCount()
        {
            int level = Statistics.Level;
            int num;

            if (level > 1)
            {
                // level / 2 is integer division, so it rounds down. With MaxEnemies 25 and
                // level 7 the cap is 2 + 1 + 3 = 6.
                CurrentMaxEnemies = MaxEnemies / 10 + 1 + level / 2;
            }
            else
            {
                CurrentMaxEnemies = MaxEnemies / 10 + 1;
            }

            if (CurrentMaxEnemies > MaxEnemies) CurrentMaxEnemies = MaxEnemies;
            // This keeps the lower bound of the roll below the cap setting. With MaxEnemies 25, a
            // MinEnemies of 30 becomes 24.
            if (MinEnemies > MaxEnemies - 1) MinEnemies = MaxEnemies - 1;

            num = RandomHelper.Next(MinEnemies, CurrentMaxEnemies + 1);

            TargetType type = Target.Type;

            // The bonus for each kind is added after the roll, so it can push past
            // CurrentMaxEnemies. With a cap of 6, a roll of 4 and a Professional target, the
            // result is 16, which is kept because it is under 25.
            if (type.Equals(TargetType.Gangster))
            {
                num += 5;
            }
            else if (type.Equals(TargetType.Mercenary))
            {
                num += 10;
            }
            else if (type.Equals(TargetType.Professional))
            {
                num += 12;
            }
            else if (type.Equals(TargetType.Executive))
            {
                num += 2;
            }

            // The final clamp applies to the total including the bonus. With MaxEnemies 10, the 16
            // above becomes 10.
            if (num > MaxEnemies) num = MaxEnemies;

            return num;
        }

        public static int GetVehicleCount()
        {
            int level = Statistics.Level;

            // Below level 15 the cap is not recomputed and keeps whatever it held before, starting
            // from 0. Level 30 gives floor(2.0) = 2.
            if (level > 14)
            {
                CurrentMaxVehicles = (int)Math.Floor(level / 15d);
            }

            if (CurrentMaxVehicles > MaxVehicles) CurrentMaxVehicles = MaxVehicles;

            int num = RandomHelper.Next(1, CurrentMaxVehicles + 1);

            if (level > 9)
            {
                // This runs after the draw, so it only changes the value that later calls start
                // from.
                if (CurrentMaxVehicles == 0) CurrentMaxVehicles = 1;

                VehicleChance = MaxVehicleChance;

                if (level > 12)
                {
                    VehicleChance += (level - 9) / 3;
                }
            }

            // Below level 10, VehicleChance is not reset and keeps its previous value, which
            // starts at 0.
            if (VehicleChance > MaxVehicleChance) VehicleChance = MaxVehicleChance;

            // A roll not above VehicleChance returns the drawn count, and any higher roll returns
            // 0. With a chance of 25, rolls up to 25 give vehicles.
            if (!(RandomHelper.Next(100) > VehicleChance))
            {
                return num;
            }

            return 0;
        }

        public static int GetTargetCount()
        {
            int level = Statistics.Level;

            // Level 30 gives 1 + 2 = 3 targets at most, before the MaxTargets clamp. Below level
            // 15 the previous cap, starting at 1, is reused.
            if (level > 14)
            {
                CurrentMaxTargets = 1 + level / 15;
            }

            if (MaxTargets < CurrentMaxTargets) CurrentMaxTargets = MaxTargets;

            return RandomHelper.Next(1, CurrentMaxTargets + 1);
        }

        public static TargetType PickContractType()
        {
            int level = Statistics.Level;
            var values = Enum.GetValues(typeof(TargetType)).Cast<TargetType>();
            List<TargetType> pool = values.ToList();

            // Gating applies only while both conditions hold. Otherwise no kind is removed.
            if (!AllTypesUnlocked && MaxEnemies < 40)
            {
                // The loop walks a snapshot because it adds to and removes from pool as it goes.
                // Changing a List while enumerating it directly throws an
                // InvalidOperationException.
                foreach (TargetType element in pool.ToArray())
                {
                    switch (element)
                    {
                        case TargetType.Civilian:
                            // Two extra Civilian entries give Civilian three chances in the draw
                            // while the locked path applies.
                            for (int i = 0; i < 2; i++)
                            {
                                pool.Add(TargetType.Civilian);
                            }
                            continue;
                        case TargetType.Cop:
                            if (level < ArmedMinLevel)
                            {
                                // Remove drops the first match. Enum.GetValues lists each member
                                // once, so this removes that kind entirely. At level 12, Cop and
                                // Gangster stay, while Executive, Mercenary, Drifter, Biker and
                                // Professional are removed.
                                pool.Remove(element);
                            }
                            continue;
                        case TargetType.Biker:
                            if (level < CartelMinLevel)
                            {
                                pool.Remove(element);
                            }
                            continue;
                        case TargetType.Executive:
                            if (level < BodyguardsMinLevel)
                            {
                                pool.Remove(element);
                            }
                            continue;
                        case TargetType.Mercenary:
                            if (level < MilitaryMinLevel)
                            {
                                pool.Remove(element);
                            }
                            continue;
                        case TargetType.Drifter:
                            if (level < ConvoyMinLevel)
                            {
                                pool.Remove(element);
                            }
                            continue;
                        case TargetType.Professional:
                            if (level < BossMinLevel)
                            {
                                pool.Remove(element);
                            }
                            continue;
                        case TargetType.Gangster:
                            break;
                        default:
                            continue;
                    }

                    // Only Gangster falls through to here. Every other case continues before this
                    // check.
                    if (level < GangMinLevel)
                    {
                        pool.Remove(element);
                    }
                }
            }
            else
            {
                // When everything is unlocked, Civilian gets five extra entries and no kind is
                // removed.
                for (int i = 0; i < 5; i++)
                {
                    pool.Add(TargetType.Civilian);
                }
            }
            // The list is never empty here, because Civilian is always kept.
            return pool[RandomHelper.Next(pool.Count)];
        }

        public static SpecialEvent CurrentSpecialEvent { get; set; } = SpecialEvent.None;
        public static int TotalKills { get; set; } = 0;

        // Système de Progression (XP & Rangs)
        public static int Experience { get; set; } = 0;

        // Système de Chaleur
        public static float HeatLevel { get; set; } = 0.0f;

        // Blitz Mission
        public static bool IsBlitzMission { get; set; } = false;
        public static int BlitzTimer { get; set; } = 0;

        /// <summary>
        /// These public fields are read and rewritten by the count methods above. Their starting
        /// values act as the caps until the level thresholds take over.
        /// </summary>
        public static int MinEnemies = 0;
        public static int CurrentMaxEnemies = 2;
        public static int CurrentMaxVehicles = 0;
        public static int VehicleChance = 0;
        public static int CurrentMaxTargets = 1;

        /// <summary>
        /// The difficulty as the police see it: the enemy cap chosen in the contact's menu.
        /// </summary>
        public static int Notoriety => MaxEnemies;

        /// <summary>
        /// This reads through to Statistics each time, so it is only as current as Statistics' own
        /// state.
        /// </summary>
        public static int Level => Statistics.Level;

        /// <summary>
        /// Loads the saved progress, which gives the level.
        /// </summary>
        public static void Load() => Statistics.Load();

        // Declined offers since the last started contract; calls are blocked after the third.
        public static int DeclineCount { get; set; } = 0;
        public static bool CallsBlocked { get; set; } = false;

        /// <summary>
        /// The count is not checked here. It only records whatever DeclineCount holds when the
        /// block is applied.
        /// </summary>
        public static void BlockCalls()
        {
            CallsBlocked = true;
            MG_Log.Write($"Calls blocked after {DeclineCount} declined offers.");
        }

        /// <summary>
        /// The current contract's stage.
        /// </summary>
        public static ContractStatus ActiveStage { get; set; } = ContractStatus.None;

        public static void SetStage(ContractStatus stage) => ActiveStage = stage;

        public static void CompleteContract() => ActiveStage = ContractStatus.Completed;

        /// <summary>
        /// This is true only once the stage is Completed, whether set by CompleteContract or by
        /// SetStage(ContractStatus.Completed).
        /// </summary>
        public static bool IsCompleted => ActiveStage == ContractStatus.Completed;
    }
}
