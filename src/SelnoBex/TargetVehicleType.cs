namespace SelnoBex
{
    /// <summary>
    /// The type of Target.TargetVehicleType; no caller assigns a value yet.
    /// </summary>
    public enum TargetVehicleType
    {
    }
}
