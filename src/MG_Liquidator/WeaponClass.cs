namespace MG_Liquidator
{
    /// <summary>
    /// The class of the target's weapon (Target.WeaponChoice); each picks a WeaponLists list.
    /// </summary>
    public enum WeaponClass
    {
        Melee,
        Handgun,
        Shotgun,
        AssaultRifle,
        SniperRifle,
        Heavy
    }
}
