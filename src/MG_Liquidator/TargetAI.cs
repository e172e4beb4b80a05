using System;
using GTA;
using GTA.Native;
using SelnoBex;

namespace MG_Liquidator
{
    /// <summary>
    /// The found target's state during a contract. Until it is alerted the target watches for the
    /// player itself (guards and squads do the same through TargetAwareness); once TargetAlerted is
    /// set, it reacts by its Behavior and keeps to that reaction, taking it up again whenever
    /// something (an extra action's phone call) has cleared its task.
    /// </summary>
    public class TargetAI : Script
    {
        public static bool TargetAlerted { get; set; }

        public static bool IsFleeing { get; private set; }

        /// <summary>
        /// The chase: true once the target has been alerted, while it is not aborted.
        /// </summary>
        public static bool IsRunning => TargetAlerted && !IsAborted;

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
            if (!TargetFinder.TargetFound || IsAborted) return;
            if (!TargetAlerted)
            {
                TargetAwareness.CheckSpotted(Target.Ped);
            }
            else
            {
                React(Target.Ped);
            }
        }

        /// <summary>
        /// Sets the reaction going, and sets it going again once the target's task no longer runs.
        /// </summary>
        private static void React(Ped target)
        {
            Ped player = PlayerState.Ped;
            if (!reacted) MG_Log.Write($"Target alerted: reaction={Target.Behavior}");
            switch (Target.Behavior)
            {
                case Behavior.Fight:
                    if (!target.IsInCombat) target.Task.Combat(player, TaskCombatFlags.None, (TaskThreatResponseFlags)16);
                    break;
                case Behavior.Stay:
                    // The target keeps its current task and ignores the threat.
                    if (!reacted) Function.Call(Hash.SET_BLOCKING_OF_NON_TEMPORARY_EVENTS, target, true);
                    break;
                default:
                    if (!target.IsFleeing) target.Task.FleeFrom(player, -1);
                    IsFleeing = true;
                    break;
            }
            reacted = true;
        }

        public static void Cleanup()
        {
            TargetAlerted = false;
            IsFleeing = false;
            reacted = false;
        }
    }
}
