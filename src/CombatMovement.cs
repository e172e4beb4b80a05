/// <summary>
/// Combat movement styles; Disabled shares zero with Stationary, so they compare equal.
/// </summary>
public enum CombatMovement
{
    Stationary = 0,
    Defensive = 1,
    Offensive = 2,
    Suicidal = 3,
    Disabled = 0,
    Random = -1
}
