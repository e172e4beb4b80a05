using System;
using GTA;
using GTA.Math;
using GTA.UI;
using MG_0_PlayerPedvehiclePlayAnimationShowHelpMessageExtraActionPedFunctionCallNotifyBipVehicleTypeFinderCheckerWantedNotifyVehicleAIvehicleGroupWantedWantedPedShowHelpMessageUIvehicleWantedGroupCheckerUITypeGroupvehicleWantedShowHelpMessage_0 = MG_Liquidator.TargetArea;
using MG_562_NotifyPedGroupPlayerCheckerPedBipExtraActionAITypePlayAnimationUIWantedCallFinderVehicleWeaponPlayerPlayAnimationExtraActionWantedUIAIExtraActionWantedExtraActionWeaponNotifyFinderPlayerCallExtraActionAIVehicleVehicleNotify_562 = MG_Liquidator.RandomHelper;

namespace MG_Liquidator
{
    /// <summary>
    /// Helpers that turn an area value into a map point and a position into a street name.
    /// </summary>
    public static class MapLocation
    {
        /// <summary>
        /// Returns a point whose X and Y are drawn at random for the given area. Z is always 0.
        /// </summary>
        public static Vector3 GetRandomPosition(MG_0_PlayerPedvehiclePlayAnimationShowHelpMessageExtraActionPedFunctionCallNotifyBipVehicleTypeFinderCheckerWantedNotifyVehicleAIvehicleGroupWantedWantedPedShowHelpMessageUIvehicleWantedGroupCheckerUITypeGroupvehicleWantedShowHelpMessage_0 area)
        {
            Vector3 p = new Vector3(0f, 0f, 0f);
            // The X bounds are the same for every area; only the Y bounds depend on the area.
            int r = MG_562_NotifyPedGroupPlayerCheckerPedBipExtraActionAITypePlayAnimationUIWantedCallFinderVehicleWeaponPlayerPlayAnimationExtraActionWantedUIAIExtraActionWantedExtraActionWeaponNotifyFinderPlayerCallExtraActionAIVehicleVehicleNotify_562.Next(-1305, 1100);
            int s;
            if (area.Equals(MG_0_PlayerPedvehiclePlayAnimationShowHelpMessageExtraActionPedFunctionCallNotifyBipVehicleTypeFinderCheckerWantedNotifyVehicleAIvehicleGroupWantedWantedPedShowHelpMessageUIvehicleWantedGroupCheckerUITypeGroupvehicleWantedShowHelpMessage_0.MG_2_FunctionWeaponCheckerWantedAIExtraActionShowHelpMessagePedBipvehicleTypePlayerNotifyGroupPlayAnimationFunctionGroupVehicleBipFinderVehiclePedWeaponNotifyFinderFinderFinderGroupWeaponCallCallVehiclePlayAnimationWantedExtraAction_2))
            {
                // This Y range, -2251 to 7000, spans both of the other two ranges.
                s = MG_562_NotifyPedGroupPlayerCheckerPedBipExtraActionAITypePlayAnimationUIWantedCallFinderVehicleWeaponPlayerPlayAnimationExtraActionWantedUIAIExtraActionWantedExtraActionWeaponNotifyFinderPlayerCallExtraActionAIVehicleVehicleNotify_562.Next(-2251, 7000);
            }
            else if (area.Equals(MG_0_PlayerPedvehiclePlayAnimationShowHelpMessageExtraActionPedFunctionCallNotifyBipVehicleTypeFinderCheckerWantedNotifyVehicleAIvehicleGroupWantedWantedPedShowHelpMessageUIvehicleWantedGroupCheckerUITypeGroupvehicleWantedShowHelpMessage_0.MG_1_WantedPlayerNotifyFunctionCheckervehicleVehicleCallTypePlayAnimationBipFinderWeaponPedGroupWantedShowHelpMessageGroupNotifyWeaponPlayerCallGroupNotifyVehiclevehicleTypeWantedCheckerGroupCheckerPlayerAIBipUINotifyAIvehicleAIExtraAction_1))
            {
                // The Y range starts at 473, where the fallback range ends, so the two meet at 473
                // without a gap.
                s = MG_562_NotifyPedGroupPlayerCheckerPedBipExtraActionAITypePlayAnimationUIWantedCallFinderVehicleWeaponPlayerPlayAnimationExtraActionWantedUIAIExtraActionWantedExtraActionWeaponNotifyFinderPlayerCallExtraActionAIVehicleVehicleNotify_562.Next(473, 7000);
            }
            else
            {
                // Any other area value lands here, including a value that is not a defined member.
                s = MG_562_NotifyPedGroupPlayerCheckerPedBipExtraActionAITypePlayAnimationUIWantedCallFinderVehicleWeaponPlayerPlayAnimationExtraActionWantedUIAIExtraActionWantedExtraActionWeaponNotifyFinderPlayerCallExtraActionAIVehicleVehicleNotify_562.Next(-2251, 473);
            }
            // Z is left at 0, so the point carries no ground height. A caller that needs a
            // placeable spot must find Z itself.
            p.X = r;
            p.Y = s;
            return p;
        }
        public static string GetStreetName(Vector3 position)
        {
            // Only X and Y are passed, so the Z of the position has no effect on the name.
            return World.GetStreetName(new Vector2(position.X, position.Y));
        }
    }
}
