using GTA;
using GTA.Math;
using GTA.Native;
using System;
using System.Windows.Forms;
using SelnoBex;

namespace MG_Liquidator
{
    /// <summary>
    /// Static detection helpers that decide whether the target ped has become aware of the player
    /// and, if so, alert it; they read the player through PlayerState and their thresholds from
    /// Settings.
    /// </summary>
    public static class TargetAwareness
    {
        public static bool IsEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// Runs six independent checks and assigns a reason for each one that holds, so later
        /// checks overwrite earlier ones. For example, a target that was both damaged and saw a
        /// weapon gets the "ReasonWeapon" text.
        /// </summary>
        public static void CheckSpotted(Ped target)
        {
            Ped player = PlayerState.Ped;
            float distance = World.GetDistance(player.Position, target.Position);
            bool ragdollNearby = target.IsRagdoll && distance < 3.0f;
            // Because && binds tighter than ||, being stunned, injured, in melee or in combat
            // counts at any distance, while fleeing counts only within 10 m.
            bool panicked = !(!target.IsBeingStunned && !target.IsInjured && !target.IsInMeleeCombat && !target.IsInCombat) || target.IsFleeing && distance < 10.0f;
            bool vehicleContact = player.CurrentVehicle != null && target.CurrentVehicle != null && player.CurrentVehicle.IsTouching(target.CurrentVehicle);
            bool damaged = target.HasBeenDamagedBy(PlayerState.Ped);
            // A wanted level counts only while the stars are neither greyed out nor about to drop,
            // and only when the target is within 20 m.
            bool policeAlerted = Game.Player.Wanted.WantedLevel > 0 && ! Function.Call<bool>(Hash.ARE_PLAYER_STARS_GREYED_OUT, PlayerState.Player) && ! Function.Call<bool>(Hash.ARE_PLAYER_FLASHING_STARS_ABOUT_TO_DROP, PlayerState.Player) && distance < 20f;
            bool weaponSeen = IsWeaponSeen(Settings.WeaponSpotDistance, target);
            string reason = "";
            if (ragdollNearby)
            {
                reason = Localization.Get("ReasonRagdoll");
            }

            if (panicked)
            {
                reason = Localization.Get("ReasonPanic");
            }
            if (vehicleContact)
            {
                reason = Localization.Get("ReasonAggression");
            }

            if (damaged)
            {
                reason = Localization.Get("ReasonAggression");
            }

            if (policeAlerted)
            {
                reason = Localization.Get("ReasonPolice");
            }

            if (weaponSeen)
            {
                reason = Localization.Get("ReasonWeapon");
            }

            // The reason starts empty, so the notification appears only when some check set a
            // localized reason longer than one character.
            if (reason.Length > 1)
            {
                MessageDisplay.ShowNotification(
                    Localization.Get("YouveBeenSpotted") + reason);
            }

            // Fleeing depends on the flags themselves, not on whether the notification was shown.
            if (panicked || vehicleContact || damaged || policeAlerted || ragdollNearby || weaponSeen)
            {
                MakeTargetFlee(target);
            }
        }

        /// <summary>
        /// This is a narrower form of CheckSpotted with no side effects. It ignores ragdoll, panic
        /// and weapon checks, and it counts police attention at any distance.
        /// </summary>
        public static bool HasNoticedPlayer(Ped target)
        {
            Ped player = PlayerState.Ped;
            bool vehicleContact = player.CurrentVehicle != null && target.CurrentVehicle != null && player.CurrentVehicle.IsTouching(target.CurrentVehicle);
            bool damaged = target.HasBeenDamagedBy(PlayerState.Ped);
            bool policeAlerted = Game.Player.Wanted.WantedLevel > 0 && ! Function.Call<bool>(Hash.ARE_PLAYER_STARS_GREYED_OUT, PlayerState.Player) && ! Function.Call<bool>(Hash.ARE_PLAYER_FLASHING_STARS_ABOUT_TO_DROP, PlayerState.Player);

            if (vehicleContact || damaged || policeAlerted)
            {
                return true;
            }

            return false;
        }

        public static void ShowDistance(Ped from, Ped target)
        {
            // Casting the positions to Vector2 drops height, so this is horizontal distance.
            // Convert.ToInt32 rounds half to even, so 12.5 shows as 12.
            MessageDisplay.ShowSubtitle(
                Localization.Get("DistanceAbbr") + Convert.ToInt32(Vector2.Distance((Vector2)from.Position, (Vector2)target.Position)) + Localization.Get("MetersAbbr"), 1000);
        }

        private static bool IsWeaponSeen(float range, Ped target)
        {
            Ped player = PlayerState.Ped;
            // A -1 from GetWeaponVisibilityDistance is below any positive range, so in that case
            // only line of sight decides.
            if (GetWeaponVisibilityDistance(target) < range && Function.Call<bool>(Hash.HAS_ENTITY_CLEAR_LOS_TO_ENTITY_IN_FRONT, target, player))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Starts from the real distance. A drawn weapon while on foot makes the target effectively
        /// nearer, and cover pushes it back. For example, 30 m with penalties of 5 drawn and 10
        /// aiming and a cover aiming bonus of 4 gives 30 − 5 − 10 + 4 = 19.
        /// </summary>
        private static float GetWeaponVisibilityDistance(Ped target)
        {
            Ped player = PlayerState.Ped;
            float distance = World.GetDistance(player.Position, target.Position);

            Prop weaponObject = PlayerState.Ped.Weapons.CurrentWeaponObject;
            if (! Function.Call<bool>(Hash.IS_PED_IN_ANY_VEHICLE, player) && weaponObject != null)
            {
                distance -= Settings.WeaponDrawnPenalty;
                if (PlayerState.Player.IsAiming)
                {
                    // If the target is already stunned, injured, fighting or fleeing, any aimed
                    // weapon counts as seen.
                    if (!(! target.IsBeingStunned && ! target.IsInjured && ! target.IsInMeleeCombat && ! target.IsInCombat) || target.IsFleeing)
                    {
                        return -1f;
                    }
                    distance -= Settings.AimingPenalty;
                    if (player.IsAimingFromCover)
                    {
                        distance += Settings.CoverBonusAiming;
                    }
                }
                else if (player.IsInCover)
                {
                    distance += Settings.CoverBonus;
                }
            }

            // The distance is capped at MaxDistance, and the extra native check below runs only
            // when no cap was applied.
            if (distance > Settings.MaxDistance)
            {
                distance = Settings.MaxDistance;
            }
            else if (Function.Call<bool>((Hash)0x20CE80B0C2BF4ACC, PlayerState.Ped))
            {
                distance -= Settings.PedStatePenalty;
                Function.Call((Hash)0xF0B67A4DE6AB5F98, PlayerState.Ped);
            }
            return distance;
        }

        private static void MakeTargetFlee(Ped target)
        {
            // Sets the shared alert flag first, so TargetAI sees the alert even when the behavior
            // matches neither case below.
            TargetAI.TargetAlerted = true;
            switch (SelnoBex.Target.Behavior)
            {
                case Behavior.Flee:
                    Function.Call(Hash.SET_BLOCKING_OF_NON_TEMPORARY_EVENTS, target, true);
                    Function.Call(Hash.SET_PED_FLEE_ATTRIBUTES, target, 0, true);
                    break;
                case Behavior.Stay:
                    Function.Call(Hash.SET_BLOCKING_OF_NON_TEMPORARY_EVENTS, target, true);
                    break;
            }

            target.VehicleDrivingFlags = VehicleDrivingFlags.YieldToPeds | VehicleDrivingFlags.AvoidVehicles;
            // Whatever the behavior, the target's group relationship toward the player's group is
            // set to 5.
            Function.Call(Hash.SET_RELATIONSHIP_BETWEEN_GROUPS, 5, TargetGroup.RelationshipGroupHash, PlayerState.Ped.RelationshipGroup.Hash);
        }
    }
}
