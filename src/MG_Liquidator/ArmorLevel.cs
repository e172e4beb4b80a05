namespace MG_Liquidator
{
    /// <summary>
    /// The target's armour level; TargetGenerator maps it to 0, 50, 100 or 200 armour.
    /// </summary>
    public enum ArmorLevel
    {
        None,
        Light,
        Medium,
        Heavy
    }
}
