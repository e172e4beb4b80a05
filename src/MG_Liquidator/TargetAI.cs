using System;
using GTA;
using GTA.Native;
using Target = SelnoBex.Target;
using Behavior = SelnoBex.Behavior;
using TargetFinder = MG_Liquidator.MG_567_FunctionTypeGroupAIVehiclePedCheckerUIPlayerFinderShowHelpMessagevehiclePedWeaponNotifyCheckerWeaponNotifyFinderPlayerUIvehiclePlayAnimationExtraActionvehicleVehicleNotifyPedNotifyNotifyUIUIvehicleFunctionNotifyPlayAnimation_567Finder;

namespace MG_Liquidator
{
    /// <summary>
    /// The found target's state during a contract. Until it is alerted the target watches for the
    /// player itself (guards and squads do the same through TargetAwareness); once TargetAlerted is
    /// set, it reacts once by its Behavior.
    /// </summary>
    public class TargetAI : Script
    {
        public static bool TargetAlerted { get; set; }

        public static bool IsFleeing { get; private set; }

        /// <summary>
        /// True while a contract's target is found, exists and lives.
        /// </summary>
        public static bool IsRunning => TargetFinder.MG_1599_NotifyPedTypeBipPlayAnimationFinderCallvehicleWantedExtraActionShowHelpMessageAIPlayerFinderFunctionCheckerPlayerPedAIvehicleFunctionVehicleNotifyTypeWantedCallExtraActionShowHelpMessageGroupVehicleGroupCheckerPedPedCallChecker_1599Found && !IsAborted;

        /// <summary>
        /// True when no contract is active or the target ped is gone or dead.
        /// </summary>
        public static bool IsAborted => !LiquidatorMission.MissionActive || Target.Ped == null || !Target.Ped.Exists() || Target.Ped.IsDead;

        private static bool reacted;

        public TargetAI()
        {
            Tick += OnTick;
        }

        private void OnTick(object sender, EventArgs e)
        {
            if (!IsRunning) return;
            if (!TargetAlerted)
            {
                TargetAwareness.CheckSpotted(Target.Ped);
            }
            else if (!reacted)
            {
                React(Target.Ped);
            }
        }

        private static void React(Ped target)
        {
            reacted = true;
            Ped player = PlayerState.Ped;
            MG_Log.Write($"Target alerted: reaction={Target.Behavior}");
            switch (Target.Behavior)
            {
                case Behavior.Fight:
                    target.Task.Combat(player, TaskCombatFlags.None, (TaskThreatResponseFlags)16);
                    break;
                case Behavior.Stay:
                    // The target keeps its current task and ignores the threat.
                    Function.Call(Hash.SET_BLOCKING_OF_NON_TEMPORARY_EVENTS, target, true);
                    break;
                default:
                    target.Task.FleeFrom(player, -1);
                    IsFleeing = true;
                    break;
            }
        }

        public static void Cleanup()
        {
            TargetAlerted = false;
            IsFleeing = false;
            reacted = false;
        }
    }
}
