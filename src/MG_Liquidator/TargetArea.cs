namespace MG_Liquidator
{
    /// <summary>
    /// The part of the map a contract's point is drawn from (MapLocation.GetRandomPosition). The
    /// unset value 0 names no member and draws from the city's range, the fallback there.
    /// </summary>
    public enum TargetArea
    {
        North = 1,
        Anywhere = 2
    }
}
