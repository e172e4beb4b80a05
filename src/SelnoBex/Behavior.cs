namespace SelnoBex
{
    /// <summary>
    /// How the target reacts once it is alerted (Target.Behavior). Flee is 0, the default.
    /// </summary>
    public enum Behavior
    {
        Flee,
        Stay,
        Fight
    }
}
