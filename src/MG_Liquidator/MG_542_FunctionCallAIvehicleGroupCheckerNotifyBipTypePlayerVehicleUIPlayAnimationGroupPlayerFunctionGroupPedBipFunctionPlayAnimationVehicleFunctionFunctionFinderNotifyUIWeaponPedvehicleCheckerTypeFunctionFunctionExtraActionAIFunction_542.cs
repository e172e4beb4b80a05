using GTA;

namespace MG_Liquidator
{
    /// <summary>
    /// Squad data for MG_574: squad templates (the vehicle model first, then the crew models seated
    /// in it), the transports that carry the SWAT troopers, and three weapon sets, each a primary
    /// then a secondary weapon, with their components in the same order (set n and its _A
    /// components belong together).
    /// </summary>
    public static class MG_542_FunctionCallAIvehicleGroupCheckerNotifyBipTypePlayerVehicleUIPlayAnimationGroupPlayerFunctionGroupPedBipFunctionPlayAnimationVehicleFunctionFunctionFinderNotifyUIWeaponPedvehicleCheckerTypeFunctionFunctionExtraActionAIFunction_542
    {
        /// <summary>FIB agents in an FIB car.</summary>
        public static string[] MG_1549_ExtraActionTypeCallPedUINotifyFunctionPlayerCheckerShowHelpMessageFindervehicleWeaponAIvehicleTypeAICallFinderExtraActionUIGroupNotifyBipPedFinderExtraActionVehicleExtraActionTypeGroupUIFinderPlayAnimationVehicleUIExtraAction_1549 { get; } =
        new string[]
        {
            "fbi",
            "s_m_m_fibsec_01",
            "s_m_m_ciasec_01",
            "s_m_m_fibsec_01",
            "s_m_m_ciasec_01",
        };

        /// <summary>SWAT team in an FIB SUV.</summary>
        public static string[] MG_1550_PedWantedPedNotifyvehicleCheckerFunctionExtraActionFinderGroupCallVehiclePlayAnimationAIAIGroupVehicleCallvehicleBipWantedExtraActionUIShowHelpMessageExtraActionGroupPedAITypeShowHelpMessageGroupExtraActionPlayerUICheckerPlayer_1550 { get; } =
        new string[]
        {
            "fbi2",
            "s_m_y_swat_01",
            "s_m_y_swat_01",
            "s_m_y_swat_01",
            "s_m_y_swat_01",
        };

        /// <summary>Police officers in a cruiser.</summary>
        public static string[] MG_1551_BipWeaponGroupPedPlayerWantedTypeCheckerUICallPedvehicleFunctionVehicleNotifyExtraActionCheckerNotifyvehicleUIFinderPlayerExtraActionGroupWeaponWantedvehiclePlayAnimationPedExtraActionAIGroupShowHelpMessageWeaponTypeNotify_1551 { get; } =
        new string[]
        {
            "police3",
            "s_m_y_cop_01",
            "s_f_y_cop_01",
            "s_m_y_cop_01",
            "s_m_y_cop_01",
        };

        /// <summary>Sheriff deputies in a sheriff SUV.</summary>
        public static string[] MG_1557_WeaponFunctionAIPedUIShowHelpMessagePlayAnimationFinderBipTypevehiclePlayerCheckerWantedPedShowHelpMessageFunctionUITypeShowHelpMessageWeaponVehicleFunctionCallNotifyCallAICheckerAIPlayAnimationFinderPlayAnimationWeaponPed_1557 { get; } =
        new string[]
        {
            "sheriff2",
            "s_m_y_sheriff_01",
            "s_f_y_sheriff_01",
            "s_m_y_sheriff_01",
            "s_m_y_sheriff_01",
        };

        /// <summary>Park rangers in a ranger SUV.</summary>
        public static string[] MG_1558_ExtraActionvehiclePedShowHelpMessageTypeWeaponBipVehicleNotifyPlayerFunctionCallPlayAnimationGroupUIPedAICheckerFinderCheckerPedTypeExtraActionVehicleUICallAITypeWantedPlayAnimationNotifyvehicleVehicleGroupBipWeaponExtraAction_1558 { get; } =
        new string[]
        {
            "pranger",
            "s_m_y_ranger_01",
            "s_f_y_ranger_01",
            "s_m_y_ranger_01",
            "s_m_y_ranger_01",
        };

        /// <summary>Marines in a military Mesa.</summary>
        public static string[] MG_1559_FunctionVehicleCallPlayAnimationPedUIPedGroupExtraActionTypeAIvehicleWeaponNotifyShowHelpMessagePlayerBipWantedUICallPlayAnimationPedTypeTypeWeaponFunctionShowHelpMessagePlayAnimationNotifyFinderPlayerWeaponGroupUIVehicleUI_1559 { get; } =
        new string[]
        {
            "mesa3",
            "s_m_y_marine_01",
            "s_m_y_marine_03",
            "s_m_m_marine_01",
            "s_m_y_marine_02",
        };

        /// <summary>Black-ops soldiers in a Crusader.</summary>
        public static string[] MG_1560_BipVehicleCallCheckerExtraActionAIPedFinderWantedPlayAnimationFunctionUIPlayerNotifyBipGroupTypevehicleGroupUIUIWeaponVehicleUIvehicleBipVehiclePedTypeExtraActionPlayAnimationNotifyWantedNotifyAIBipPlayerNotifyGroupvehicle_1560 { get; } =
        new string[]
        {
            "crusader",
            "s_m_y_blackops_01",
            "s_m_y_blackops_02",
            "s_m_y_blackops_03",
            "s_m_y_blackops_01",
        };

        /// <summary>Security agents in an unmarked cruiser.</summary>
        public static string[] MG_1561_CallUIPlayAnimationWeaponvehiclePedPedNotifyPlayerExtraActionAITypeFindervehicleNotifyWantedTypeShowHelpMessagevehiclePedBipExtraActionAIVehicleFunctionvehiclePlayAnimationWantedWeaponWantedGroupAICallPlayerCallVehicleWeapon_1561 { get; } =
        new string[]
        {
            "police4",
            "s_m_m_ciasec_01",
            "s_m_m_highsec_01",
            "s_m_m_ciasec_01",
            "s_m_m_highsec_01",
        };

        /// <summary>Transports for four SWAT troopers each.</summary>
        public static string[] MG_1563_NotifyFunctionWeaponShowHelpMessageTypevehicleExtraActionAIPlayAnimationVehiclePlayerPedBipWantedShowHelpMessageFinderAIFunctionTypeAIBipNotifyUIPlayAnimationGroupPedShowHelpMessageGroupFinderExtraActionVehicleFinderFinder_1563 { get; } =
        new string[]
        {
            "riot",
            "policet",
            "fbi2",
        };

        /// <summary>Carbine rifle and pistol.</summary>
        public static WeaponHash[] MG_1564_WantedShowHelpMessageUIAIGroupWeaponExtraActionPlayAnimationCallCheckerFinderTypeNotifyPlayerBipPedFunctionvehicleWantedVehiclePedShowHelpMessageExtraActionCallTypeUIPlayerBipShowHelpMessageAIFinderCheckerShowHelpMessageAI_1564 { get; } =
        new WeaponHash[]
        {
            WeaponHash.CarbineRifle,
            WeaponHash.Pistol,
        };

        /// <summary>SMG and combat pistol.</summary>
        public static WeaponHash[] MG_1566_TypeCallPlayAnimationShowHelpMessageGroupUIPedPlayerWeaponBipVehicleAIExtraActionNotifyCheckerExtraActionUICallvehiclePedPedGroupFinderPedShowHelpMessagePedCheckerWeaponCallWantedWantedCheckerAIVehicleCheckerPlayerPlayAnimation_1566 { get; } =
        new WeaponHash[]
        {
            WeaponHash.SMG,
            WeaponHash.CombatPistol,
        };

        /// <summary>Pump shotgun and heavy pistol.</summary>
        public static WeaponHash[] MG_1568_PedShowHelpMessagePlayerNotifyExtraActionPlayAnimationWeaponAIWantedGroupBipFunctionUITypePedVehiclevehicleFinderCheckerVehicleCallExtraActionFunctionvehiclevehicleShowHelpMessagePlayAnimationWantedPedGroupGroupFinderUINotify_1568 { get; } =
        new WeaponHash[]
        {
            WeaponHash.PumpShotgun,
            WeaponHash.HeavyPistol,
        };

        /// <summary>Components of MG_1564: the primary's, then the secondary's.</summary>
        public static WeaponComponentHash[][] MG_1564_WantedShowHelpMessageUIAIGroupWeaponExtraActionPlayAnimationCallCheckerFinderTypeNotifyPlayerBipPedFunctionvehicleWantedVehiclePedShowHelpMessageExtraActionCallTypeUIPlayerBipShowHelpMessageAIFinderCheckerShowHelpMessageAI_1564_A { get; } =
        new WeaponComponentHash[][]
        {
            new WeaponComponentHash[] { WeaponComponentHash.AtArFlsh, WeaponComponentHash.AtScopeMedium, WeaponComponentHash.AtArAfGrip },
            new WeaponComponentHash[] { WeaponComponentHash.AtPiFlsh },
        };

        /// <summary>Components of MG_1566: the primary's, then the secondary's.</summary>
        public static WeaponComponentHash[][] MG_1566_TypeCallPlayAnimationShowHelpMessageGroupUIPedPlayerWeaponBipVehicleAIExtraActionNotifyCheckerExtraActionUICallvehiclePedPedGroupFinderPedShowHelpMessagePedCheckerWeaponCallWantedWantedCheckerAIVehicleCheckerPlayerPlayAnimation_1566_A { get; } =
        new WeaponComponentHash[][]
        {
            new WeaponComponentHash[] { WeaponComponentHash.AtArFlsh, WeaponComponentHash.AtScopeMacro02 },
            new WeaponComponentHash[] { WeaponComponentHash.AtPiFlsh, WeaponComponentHash.AtPiSupp },
        };

        /// <summary>Components of MG_1568: the primary's, then the secondary's.</summary>
        public static WeaponComponentHash[][] MG_1568_PedShowHelpMessagePlayerNotifyExtraActionPlayAnimationWeaponAIWantedGroupBipFunctionUITypePedVehiclevehicleFinderCheckerVehicleCallExtraActionFunctionvehiclevehicleShowHelpMessagePlayAnimationWantedPedGroupGroupFinderUINotify_1568_A { get; } =
        new WeaponComponentHash[][]
        {
            new WeaponComponentHash[] { WeaponComponentHash.AtArFlsh, WeaponComponentHash.AtSrSupp },
            new WeaponComponentHash[] { WeaponComponentHash.AtPiFlsh },
        };
    }
}
