namespace MG_Liquidator
{
    /// <summary>
    /// The target's alertness; the higher it is, the shorter the wait between extra actions.
    /// </summary>
    public enum Alertness
    {
        Low,
        Medium,
        High,
        VeryHigh
    }
}
