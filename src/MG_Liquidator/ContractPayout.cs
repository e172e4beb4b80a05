/*
 * Pays out for a completed contract kill and charges a fee when a contract fails. RewardTargetKill
 * builds a cash reward from a base, the kill and guard counts, an enemy-count multiplier, the
 * active special event and the weapon used. It then adds experience, lowers HeatLevel, clears the
 * event and blitz flags, may heal the player and shows the amount. ChargeFailurePenalty uses the
 * same base and counts, always tripled.
 */
using System;
using System.Windows.Forms.VisualStyles;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using SelnoBex;

namespace MG_Liquidator
{
    public static class
        ContractPayout
    {
        public static void
            RewardTargetKill()
        {
            int baseReward = 5000;
            // heat is the MaxEnemies value read once here; HeatLevel is lowered below, but every
            // heat check in this method uses this value.
            int heat = GameState.MaxEnemies;
            float mult = 1.0f;
            if (heat >= 40) mult = 3.0f;
            else if (heat <= 5) mult = 0.5f;

            bool isSilent = false;
            var weapon = Game.Player.Character.Weapons.Current;
            // Only these three weapon hashes count as a silent kill.
            if (weapon.Hash == WeaponHash.SniperRifle || weapon.Hash == WeaponHash.HeavySniper ||
                weapon.Hash == WeaponHash.MarksmanRifle) isSilent = true;

            // Example: 10 targets, 4 guards and heat 40 give (5000 + 1000 + 400) * 3 = 19200.
            int reward = (int)((baseReward +
                                Statistics
                                    .TargetsEliminated *
                                100 +
                                Bodyguards
                                    .GuardCount *
                                100) * mult);

            int xp = 50;
            // Only one event bonus applies, checked in this order.
            if (GameState
                .CurrentSpecialEvent == SpecialEvent.BabaYaga)
            {
                reward *= 10;
                xp += 500;
                Screen.ShowSubtitle(Localization.Get("LegendFallen"), 8000);
            }
            else if (GameState
                     .CurrentSpecialEvent == SpecialEvent.Ambush)
            {
                reward *= 3;
                xp += 200;
                Screen.ShowSubtitle(Localization.Get("AmbushSurvivor"), 8000);
            }
            else if (GameState
                     .CurrentSpecialEvent == SpecialEvent.Millionaire)
            {
                reward *= 5;
                xp += 300;
                Screen.ShowSubtitle(Localization.Get("AssetLiquidated"), 8000);
            }

            if (isSilent)
            {
                // Applied after the event multiplier, so BabaYaga plus a sniper kill gives 10 *
                // 1.5 = 15 times the base reward.
                reward = (int)(reward * 1.5f);
                xp += 100;
                Notification.Show(Localization.Get("CleanWork"));
            }

            GameState
                .TotalKills++;
            GameState
                .AddExperience(xp);
            // Clamped so HeatLevel never goes below zero.
            GameState
                .HeatLevel = Math.Max(0f,
                GameState
                    .HeatLevel - 2f);

            Game.Player.Money += reward;
            GameState
                    .CurrentSpecialEvent =
                SpecialEvent.None;
            GameState
                .IsBlitzMission = false;

            // Heat 40 or more gives full health and armour; 15 to 39 adds up to 50 health.
            if (heat >= 40)
            {
                Game.Player.Character.Health = Game.Player.Character.MaxHealth;
                Game.Player.Character.Armor = 100;
            }
            else if (heat >= 15)
            {
                Game.Player.Character.Health = Math.Min(Game.Player.Character.MaxHealth,
                    Game.Player.Character.Health + 50);
            }

            string colour = "~w~";
            if (heat >= 40) colour = "~r~";
            else if (heat <= 5) colour = "~g~";

            MessageDisplay
                .ShowSubtitle(
                Localization.Get("TargetNeutralized") + "\n" + Localization.Get("Reward") + colour + "$" +
                reward.ToString(), 5000);
        }


        public static void
            ChargeFailurePenalty()
        {
            // Example: 10 targets and 4 guards give (5000 + 1000 + 400) * 3 = 19200, whatever the
            // enemy count.
            int fee = 5000;
            fee += (Statistics
                       .TargetsEliminated *
                    100);
            fee += (Bodyguards
                           .GuardCount *
                        100);
            fee *= 3;
            Game.Player.Money -= fee;
        }
    }
}
