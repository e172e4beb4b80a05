using System;
using GTA;
using GTA.Native;
using Config = MG_Liquidator.Settings;
using MissionState = MG_Liquidator.GameState;
using Stage = MG_Liquidator.ContractStatus;
using PhoneContact = MG_Liquidator.PhoneContactScript;
using Phone = MG_Liquidator.ActionKeyScript;
using Job = MG_Liquidator.LiquidatorMission;
using Contract = MG_Liquidator.LiquidatorMission;
using Blips = MG_Liquidator.LiquidatorMission;
using Briefing = MG_Liquidator.MG_567_FunctionTypeGroupAIVehiclePedCheckerUIPlayerFinderShowHelpMessagevehiclePedWeaponNotifyCheckerWeaponNotifyFinderPlayerUIvehiclePlayAnimationExtraActionvehicleVehicleNotifyPedNotifyNotifyUIUIvehicleFunctionNotifyPlayAnimation_567Finder;
using TargetFinder = MG_Liquidator.MG_567_FunctionTypeGroupAIVehiclePedCheckerUIPlayerFinderShowHelpMessagevehiclePedWeaponNotifyCheckerWeaponNotifyFinderPlayerUIvehiclePlayAnimationExtraActionvehicleVehicleNotifyPedNotifyNotifyUIUIvehicleFunctionNotifyPlayAnimation_567Finder;
using Targets = SelnoBex.Target;
using TargetAIActions = MG_Liquidator.TargetAI_ExtraActions;
using VehicleManager = MG_Liquidator.EnemyVehicleTracker;
using Props = MG_Liquidator.MG_547_WantedPedNotifyFunctionCallVehicleCheckerAIWeaponUITypeExtraActionPedShowHelpMessageWeaponvehicleFunctionCallGroupFunctionPedNotifyAIExtraActionPlayerFinderPlayAnimationWantedvehicleExtraActionFinderExtraActionNotifyvehicle_547;
using Audio = MG_Liquidator.AudioPlayer;
using Escort = MG_Liquidator.MG_550_TypePedCheckerWeaponFunctionPedAIGroupBipShowHelpMessagePlayAnimationPlayervehicleCallVehicleBipUIWantedCheckerCallTypeExtraActionGroupFunctionNotifyGroupExtraActionExtraActionGroupVehicleCheckerVehicleCallExtraActionFinder_550;

namespace MG_Liquidator
{
    /// <summary>
    /// Script host runs OnTick once per frame; all job progress, call handling and death handling
    /// are driven from here.
    /// </summary>
    public class Main : Script
    {
        private int lastSearchTime = 0;

        public Main()
        {
            Config.Load();
            InitializePlayer();
            // Saved progress must load before the contact is flagged available, since availability
            // depends on a level above zero.
            MissionState.Load();
            if (MissionState.Level > 0)
            {
                PhoneContact.PhoneEnabled = true;
            }
            // Phone, menu and contact are created in this order; the contact is registered after
            // the phone exists.
            Phone.RegisterKeyHandler();
            Menu.Create();
            PhoneContact.Initialize();

            Tick += new EventHandler(OnTick);

            // Native called by raw hash with true; its meaning is not given by any name here, so
            // keep the hash and argument unchanged.
            Function.Call((Hash)10887776491286634840UL, true);
        }

        private void OnTick(object sender, EventArgs e)
        {
            if (!PlayerState.IsAlive())
            {
                if (Job.MissionActive && !MissionState.IsCompleted)
                {
                    MissionState.SetStage(Stage.Failed);
                    Job.Fail();
                }

                if (!DeathHandler.WasDead)
                {
                    DeathHandler.WasDead = true;
                }
            }
            else
            {
                if (Phone.ActionRequested && !Phone.ActionBlocked)
                {
                    // Marks the call as handled so the branch runs once per request; both flags
                    // are cleared afterwards even when the player is on the phone and nothing
                    // happens.
                    Phone.ActionBlocked = true;

                    if (!PlayerState.IsUsingCellphone)
                    {
                        // Cancellation wins over resuming; an active job is only resumed once the
                        // briefing was accepted.
                        if (Contract.IsCancelled)
                        {
                            Job.CancelMission();
                        }
                        else if (Job.MissionActive)
                        {
                            if (Briefing.MG_1599_NotifyPedTypeBipPlayAnimationFinderCallvehicleWantedExtraActionShowHelpMessageAIPlayerFinderFunctionCheckerPlayerPedAIvehicleFunctionVehicleNotifyTypeWantedCallExtraActionShowHelpMessageGroupVehicleGroupCheckerPedPedCallChecker_1599Found)
                            {
                                MissionState.SetStage(Stage.Accepted);
                                Job.Continue();
                            }
                        }
                        else
                        {
                            Job.MG_1248_UIFinderBipExtraActionAIPlayAnimationPedNotifyFunctionWeaponTypeWantedCallGroupShowHelpMessagePedPlayerShowHelpMessageAIPlayAnimationWantedFunctionvehicleBipFinderCheckerCheckerGroupFinderCheckerExtraActionPedTypeCallUIWeapon_1248();
                        }
                    }

                    Phone.ActionBlocked = false;
                    Phone.ActionRequested = false;
                }

                if (MissionState.IsCompleted)
                {
                    Job.Finish();
                }
                else if (Job.MissionActive)
                {
                    if (TargetFinder.MG_1674_BipCallFunctionAIPedNotifyVehiclevehicleGroupWeaponUIFinderShowHelpMessageWantedTypePedPlayAnimationCheckerExtraActionTypeNotifyvehicleCheckerUIExtraActionAIPlayerWantedPlayerCheckerFunctionPlayAnimationNotifyWantedvehicle_1674)
                    {
                        if (TargetFinder.MG_1599_NotifyPedTypeBipPlayAnimationFinderCallvehicleWantedExtraActionShowHelpMessageAIPlayerFinderFunctionCheckerPlayerPedAIvehicleFunctionVehicleNotifyTypeWantedCallExtraActionShowHelpMessageGroupVehicleGroupCheckerPedPedCallChecker_1599Found)
                        {
                            TargetChecker.CheckTarget();
                        }
                        else if (Contract.HasTarget)
                        {
                            Contract.TrackTarget();
                        }
                        else if (Game.GameTime > lastSearchTime + 1000)
                        {
                            TargetFinder.MG_1365_FinderPlayerExtraActionAIShowHelpMessageGroupUITypeBipFunctionvehicleVehiclePedWantedWeaponNotifyCallFinderUIVehicleCheckerWeaponvehiclePlayerTypevehicleCallGroupPedWeaponBipPlayAnimationShowHelpMessageBipBipPlayerWeaponUI_1365();
                            lastSearchTime = Game.GameTime;
                        }
                    }
                    else if (Game.GameTime > lastSearchTime + 1000)
                    {
                        TargetFinder.MG_1364_BipWantedNotifyShowHelpMessagePedFunctionCheckerPlayerUITypePedFinderWeaponCallVehicleAICheckerUINotifyPlayervehicleBipUIShowHelpMessageUINotifyAIPlayAnimationUIShowHelpMessageFinderPedFinderPlayerPlayerShowHelpMessageFinder_1364();
                        lastSearchTime = Game.GameTime;
                    }
                }

                // First living frame after a death runs respawn handling and blip restore once,
                // then clears the flag.
                if (DeathHandler.WasDead)
                {
                    DeathHandler.OnRespawn();
                    DeathHandler.WasDead = false;
                    Blips.Restore();
                }
                else
                {
                    DeathHandler.Update();
                }
            }
        }

        public static void CleanupAll()
        {
            Job.Cleanup();
            TargetFinder.MG_1183_ExtraActionCheckerPlayAnimationvehicleWantedPlayerShowHelpMessageGroupBipPedTypeAICallVehicleExtraActionTypeAIVehicleVehicleFunctionCheckerFindervehicleUIvehicleShowHelpMessageAIVehicleNotifyUIExtraActionFunctionGroupExtraAction_1183();
            Targets.Reset();
            TargetAI.Cleanup();
            TargetAIActions.ClearExtraActions();
            VehicleManager.Cleanup();
            Props.MG_StopPhoneInteraction(PlayerState.Ped);
            Audio.Cleanup();
            DeathHandler.Cleanup();
            CameraManager.Cleanup();
            Escort.MG_1183_ExtraActionCheckerPlayAnimationvehicleWantedPlayerShowHelpMessageGroupBipPedTypeAICallVehicleExtraActionTypeAIVehicleVehicleFunctionCheckerFindervehicleUIvehicleShowHelpMessageAIVehicleNotifyUIExtraActionFunctionGroupExtraAction_1183();
            Blips.Cleanup();
            TargetChecker.ResetCheckFlag();
            SelnoBex.HelicopterSquad.Cleanup();
            SelnoBex.MarkedTargets.ClearMarkedPeds();
        }

        private static void InitializePlayer()
        {
            if (PlayerState.NeedsReset)
            {
                PlayerState.Reset();
            }
        }
    }
}
