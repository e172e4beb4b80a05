/*
 * Extension methods that wrap entity, bone, weapon, blip and vehicle queries, most forwarding
 * straight to the scripting API's properties or to native calls by hash.
 */
using GTA;
using GTA.Math;
using GTA.Native;

namespace MG_Liquidator;

public static class Compatibility {
    public static Vector3 GetDimensions(this Model model) {
        // The size is the difference of the bounding corners: min (-1,-2,0) and max (1,2,1.5) give
        // (2,4,1.5).
        model.GetDimensions(out var min, out var max);
        return max - min;
    }
    public static bool IsInVehicle(this Ped ped, Vehicle vehicle) => ped.CurrentVehicle == vehicle;
    public static Vector3 GetBoneCoord(this Ped ped, int boneIndex) => ped.Bones[boneIndex].Position;
    public static Vector3 GetBoneCoord(this Ped ped, Bone bone) => ped.Bones[bone].Position;
    public static int GetBoneIndex(this Ped ped, string boneName) => ped.Bones[boneName].Index;
    public static int GetBoneIndex(this Ped ped, Bone bone) => ped.Bones[bone].Index;
    public static int GetBoneIndex(this Ped ped, int boneId) => ped.Bones[boneId].Index;
    /// <summary>
    /// Prefers the localized text for the display name, falls back to the raw display name when
    /// localization yields nothing, and gives "Unknown" when the name is empty or any exception is
    /// thrown.
    /// </summary>
    public static string GetFriendlyName(this Vehicle vehicle) {
        try {
            var displayName = vehicle.DisplayName;
            if (!string.IsNullOrEmpty(displayName)) {
                var localized = Game.GetLocalizedString(displayName);
                if (!string.IsNullOrEmpty(localized)) return localized;
                return displayName;
            }
            return "Unknown";
        } catch { return "Unknown"; }
    }
    public static VehicleColor GetPrimaryColor(this Vehicle vehicle) => vehicle.Mods.PrimaryColor;
    public static void SetPrimaryColor(this Vehicle vehicle, VehicleColor color) => vehicle.Mods.PrimaryColor = color;
    /// <summary>
    /// Only the first component whose hash matches is switched, and if none matches, nothing
    /// changes. This overload compares against the component hash cast to int.
    /// </summary>
    public static void SetComponent(this Weapon weapon, int componentHash, bool active) {
        foreach (var component in weapon.Components) {
            if ((int)component.ComponentHash == componentHash) {
                component.Active = active;
                return;
            }
        }
    }
    public static void SetComponent(this Weapon weapon, WeaponComponentHash componentHash, bool active) {
        foreach (var component in weapon.Components) {
            if (component.ComponentHash == componentHash) {
                component.Active = active;
                return;
            }
        }
    }
    public static void SetDropsWeaponsOnDeath(this Ped ped, bool value) =>
        Function.Call(Hash.SET_PED_DROPS_WEAPONS_WHEN_DEAD, ped.Handle, value);
    public static void SetCanDropWeapons(this Ped ped, bool value) =>
        Function.Call((Hash)0x6B7513D9966FBEC0, ped.Handle, value);
    public static void SetFiringPattern(this Ped ped, int pattern) =>
        Function.Call(Hash.SET_PED_FIRING_PATTERN, ped.Handle, pattern);
    /// <summary>
    /// Returns only the first attached blip, or null when there is none; both CurrentBlip overloads
    /// go through here.
    /// </summary>
    public static Blip GetCurrentBlip(this Entity entity) =>
        entity.AttachedBlips.Length > 0 ? entity.AttachedBlips[0] : null;
    public static Blip CurrentBlip(this Ped ped) => ped.GetCurrentBlip();
    public static Blip CurrentBlip(this Vehicle vehicle) => vehicle.GetCurrentBlip();
    public static Entity GetTargetedEntity(this Player player) => player.TargetedEntity;
}
