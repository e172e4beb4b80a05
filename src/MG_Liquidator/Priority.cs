namespace MG_Liquidator
{
    /// <summary>
    /// The target's priority; TargetGenerator draws one of the four values.
    /// </summary>
    public enum Priority
    {
        Low,
        Medium,
        High,
        Critical
    }
}
