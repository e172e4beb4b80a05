/// <summary>
/// Combat ranges; Disabled shares zero with Near, so they compare equal.
/// </summary>
public enum CombatRange
{
    Near = 0,
    Medium = 1,
    Far = 2,
    Disabled = 0,
    Random = -1
}
