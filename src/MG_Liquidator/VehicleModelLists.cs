namespace MG_Liquidator
{
    /// <summary>
    /// Guard vehicle models per target type, parallel to PedModelLists: BusinessVehicleModels to
    /// WorkerVehicleModels hold the vehicles of the business, wealthy, law, criminal, contact,
    /// military, gang and worker roles.
    /// Every list is non-empty, so a random pick always has a valid index.
    /// </summary>
    public static class VehicleModelLists
    {
        /// <summary>Civilian targets (business people): ordinary saloons.</summary>
        public static string[] BusinessVehicleModels { get; } =
        new string[]
        {
            "tailgater",
            "schafter2",
            "oracle",
            "fugitive",
            "washington",
        };

        /// <summary>Executive targets (wealthy people): armoured SUVs and limousines.</summary>
        public static string[] WealthyVehicleModels { get; } =
        new string[]
        {
            "baller5",
            "cognoscenti",
            "xls2",
            "schafter5",
            "stretch",
        };

        /// <summary>Cop targets (law): police cars, for guards that are made cops.</summary>
        public static string[] LawVehicleModels { get; } =
        new string[]
        {
            "police",
            "police2",
            "police3",
            "sheriff",
            "fbi",
        };

        /// <summary>Drifter targets (criminals): old, cheap cars.</summary>
        public static string[] CriminalVehicleModels { get; } =
        new string[]
        {
            "emperor",
            "tornado",
            "manana",
            "primo",
            "voodoo2",
        };

        /// <summary>Professional targets (contacts): unmarked SUVs.</summary>
        public static string[] ContactVehicleModels { get; } =
        new string[]
        {
            "granger",
            "cavalcade",
            "baller",
            "fbi2",
        };

        /// <summary>Mercenary targets (military): military and armoured vehicles.</summary>
        public static string[] MilitaryVehicleModels { get; } =
        new string[]
        {
            "mesa3",
            "crusader",
            "insurgent2",
        };

        /// <summary>Gangster targets (gangs): lowriders and muscle cars.</summary>
        public static string[] GangVehicleModels { get; } =
        new string[]
        {
            "buccaneer2",
            "chino2",
            "faction2",
            "voodoo",
            "cavalcade",
        };

        /// <summary>Biker targets (workers): work vans and pickups.</summary>
        public static string[] WorkerVehicleModels { get; } =
        new string[]
        {
            "bison",
            "sadler",
            "burrito3",
            "rumpo",
            "speedo",
        };
    }
}
