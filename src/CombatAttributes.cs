/// <summary>
/// Combat attribute names mapped to fixed, non-consecutive integer values; the numbers carry no
/// meaning inside this enum.
/// </summary>
public enum CombatAttributes
{
    CanUseCover = 0,
    CanUseVehicles = 1,
    CanDoDrivebys = 2,
    CanLeaveVehicle = 3,
    CanFightArmedPedsWhenNotArmed = 5,
    CanTauntInVehicle = 20,
    AlwaysFight = 46,
    IgnoreTrafficWhenDriving = 52,
    FreezeMovement = 292,
    PlayerCanUseFiringWeapons = 1424
}
