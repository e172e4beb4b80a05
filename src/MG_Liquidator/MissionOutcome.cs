namespace MG_Liquidator
{
    /// <summary>
    /// How a contract ended, as Statistics records it.
    /// </summary>
    public enum MissionOutcome
    {
        Success,
        Failure
    }
}
