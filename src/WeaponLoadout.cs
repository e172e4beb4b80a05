/// <summary>
/// Weapon loadout tiers, numbered from None at zero up to Explosive.
/// </summary>
public enum WeaponLoadout
{
    None = 0,
    Light = 1,
    Armed = 2,
    Heavy = 3,
    Explosive = 4,
}
