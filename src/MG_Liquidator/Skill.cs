namespace MG_Liquidator
{
    /// <summary>
    /// The target's skill, lowest first; it sets the accuracy band and the alertness.
    /// </summary>
    public enum Skill
    {
        None,
        Amateur,
        Professional,
        Veteran,
        Elite
    }
}
