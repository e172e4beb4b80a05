public enum TargetType
{
    /// <summary>
    /// Civilian is 0, the value an unset target type holds.
    /// </summary>
    Civilian = 0,
    Gangster = 1,
    Businessman = 2,
    Celebrity = 3,
    Politician = 4,
    Officer = 5,
    Armed = 6,
    Boss = 7,
}
