using GTA;

namespace MG_Liquidator
{
    /// <summary>
    /// Squad data for Squads: squad templates (the vehicle model first, then the crew models seated
    /// in it), the transports that carry the SWAT troopers, and three weapon sets, each a primary
    /// then a secondary weapon, with their components in the same order (each set goes with the
    /// list of the same name ending in Components).
    /// </summary>
    public static class SquadLists
    {
        /// <summary>FIB agents in an FIB car.</summary>
        public static string[] FibAgents { get; } =
        new string[]
        {
            "fbi",
            "s_m_m_fibsec_01",
            "s_m_m_ciasec_01",
            "s_m_m_fibsec_01",
            "s_m_m_ciasec_01",
        };

        /// <summary>SWAT team in an FIB SUV.</summary>
        public static string[] FibSwat { get; } =
        new string[]
        {
            "fbi2",
            "s_m_y_swat_01",
            "s_m_y_swat_01",
            "s_m_y_swat_01",
            "s_m_y_swat_01",
        };

        /// <summary>Police officers in a cruiser.</summary>
        public static string[] PoliceOfficers { get; } =
        new string[]
        {
            "police3",
            "s_m_y_cop_01",
            "s_f_y_cop_01",
            "s_m_y_cop_01",
            "s_m_y_cop_01",
        };

        /// <summary>Sheriff deputies in a sheriff SUV.</summary>
        public static string[] SheriffDeputies { get; } =
        new string[]
        {
            "sheriff2",
            "s_m_y_sheriff_01",
            "s_f_y_sheriff_01",
            "s_m_y_sheriff_01",
            "s_m_y_sheriff_01",
        };

        /// <summary>Park rangers in a ranger SUV.</summary>
        public static string[] ParkRangers { get; } =
        new string[]
        {
            "pranger",
            "s_m_y_ranger_01",
            "s_f_y_ranger_01",
            "s_m_y_ranger_01",
            "s_m_y_ranger_01",
        };

        /// <summary>Marines in a military Mesa.</summary>
        public static string[] Marines { get; } =
        new string[]
        {
            "mesa3",
            "s_m_y_marine_01",
            "s_m_y_marine_03",
            "s_m_m_marine_01",
            "s_m_y_marine_02",
        };

        /// <summary>Black-ops soldiers in a Crusader.</summary>
        public static string[] BlackOps { get; } =
        new string[]
        {
            "crusader",
            "s_m_y_blackops_01",
            "s_m_y_blackops_02",
            "s_m_y_blackops_03",
            "s_m_y_blackops_01",
        };

        /// <summary>Security agents in an unmarked cruiser.</summary>
        public static string[] SecurityAgents { get; } =
        new string[]
        {
            "police4",
            "s_m_m_ciasec_01",
            "s_m_m_highsec_01",
            "s_m_m_ciasec_01",
            "s_m_m_highsec_01",
        };

        /// <summary>Transports for four SWAT troopers each.</summary>
        public static string[] SwatTransports { get; } =
        new string[]
        {
            "riot",
            "policet",
            "fbi2",
        };

        /// <summary>Carbine rifle and pistol.</summary>
        public static WeaponHash[] CarbineSet { get; } =
        new WeaponHash[]
        {
            WeaponHash.CarbineRifle,
            WeaponHash.Pistol,
        };

        /// <summary>SMG and combat pistol.</summary>
        public static WeaponHash[] SmgSet { get; } =
        new WeaponHash[]
        {
            WeaponHash.SMG,
            WeaponHash.CombatPistol,
        };

        /// <summary>Pump shotgun and heavy pistol.</summary>
        public static WeaponHash[] ShotgunSet { get; } =
        new WeaponHash[]
        {
            WeaponHash.PumpShotgun,
            WeaponHash.HeavyPistol,
        };

        /// <summary>Components of CarbineSet: the primary's, then the secondary's.</summary>
        public static WeaponComponentHash[][] CarbineSetComponents { get; } =
        new WeaponComponentHash[][]
        {
            new WeaponComponentHash[] { WeaponComponentHash.AtArFlsh, WeaponComponentHash.AtScopeMedium, WeaponComponentHash.AtArAfGrip },
            new WeaponComponentHash[] { WeaponComponentHash.AtPiFlsh },
        };

        /// <summary>Components of SmgSet: the primary's, then the secondary's.</summary>
        public static WeaponComponentHash[][] SmgSetComponents { get; } =
        new WeaponComponentHash[][]
        {
            new WeaponComponentHash[] { WeaponComponentHash.AtArFlsh, WeaponComponentHash.AtScopeMacro02 },
            new WeaponComponentHash[] { WeaponComponentHash.AtPiFlsh, WeaponComponentHash.AtPiSupp },
        };

        /// <summary>Components of ShotgunSet: the primary's, then the secondary's.</summary>
        public static WeaponComponentHash[][] ShotgunSetComponents { get; } =
        new WeaponComponentHash[][]
        {
            new WeaponComponentHash[] { WeaponComponentHash.AtArFlsh, WeaponComponentHash.AtSrSupp },
            new WeaponComponentHash[] { WeaponComponentHash.AtPiFlsh },
        };
    }
}
