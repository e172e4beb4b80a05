namespace SelnoBex
{
    /// <summary>
    /// Helicopter models for HelicopterSquad's backup waves, one list per contract type; every
    /// model has seats for the crew behind the pilot.
    /// </summary>
    public static class HelicopterModels
    {
        public static string[] Mercenaries { get; } = { "BUZZARD2", "ANNIHILATOR" };

        public static string[] Military { get; } = { "VALKYRIE", "CARGOBOB" };

        public static string[] Cartel { get; } = { "SUPERVOLITO", "SWIFT" };

        public static string[] Agency { get; } = { "POLMAV", "ANNIHILATOR" };

        public static string[] Gang { get; } = { "MAVERICK", "FROGGER" };

        public static string[] Triad { get; } = { "VOLATUS", "SUPERVOLITO2" };

        public static string[] Police { get; } = { "POLMAV" };

        public static string[] Bikers { get; } = { "MAVERICK", "FROGGER2" };
    }
}
