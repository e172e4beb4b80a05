/*
 * Runs timed side actions for a hunted target. While a target is found and the chase runs, each
 * script tick calls Start, which blocks in Wait, draws one entry from ActiveExtraActions and runs
 * its routine to the end before another can start. Each of the five routines waits until the
 * target is not ragdolling, puts a phone on the target, flashes a localized warning, drops the
 * phone, applies its effect and removes the drawn entry. Target.Ped, PlayerState.Ped and
 * TargetAI.IsAborted are read between steps. An abort during a call empties the whole list, while
 * a ped death just returns.
 */
using System;
using GTA;
using GTA.Math;
using GTA.Native;
using System.Linq;
using System.Collections.Generic;
using SelnoBex;

namespace MG_Liquidator
{
    internal class TargetAI_ExtraActions : Script
    {
        /// <summary>
        /// Only Start sets this, right before dispatch, and routines remove this value from the
        /// list when they finish, so it must hold the drawn action for the whole routine.
        /// </summary>
        public static ExtraAction CurrentAction { get; set; }
        /// <summary>
        /// Milliseconds Start waits before drawing an action.
        /// </summary>
        public static int ExtraActionDelay { get; set; } = 5000;
        /// <summary>
        /// Pool of actions still to be drawn. Remove drops only the first match, so an entry listed
        /// twice stays once after its action has run.
        /// </summary>
        public static List<ExtraAction> ActiveExtraActions { get; set; } = new List<ExtraAction>();
        /// <summary>
        /// Relative path handed to AudioPlayer when the police call starts.
        /// </summary>
        private static string callSoundPath { get; } = @"scripts\HW_LIQUIDATOR2021\SOUND\Part2\911.mp3";

        public TargetAI_ExtraActions()
        {
            Tick += OnTick;
        }

        private void OnTick(object sender, EventArgs e)
        {
            // Start blocks inside Wait, so one tick can last the whole delay plus a full action;
            // the next draw happens only on a later tick.
            if (TargetFinder.TargetFound && TargetAI.IsRunning)
            {
                Start();
            }
        }

        /// <summary>
        /// Picks one enabled action at random after ExtraActionDelay milliseconds and runs it to
        /// completion. An action is removed from ActiveExtraActions only when it finishes, so an
        /// action that ends early because a ped died stays in the list.
        /// </summary>
        public static void Start()
        {
            // These peds are captured once, so later IsDead checks test these same objects even if
            // Target.Ped is replaced during a wait.
            Ped actorPed = Target.Ped;
            Ped playerPed = PlayerState.Ped;

            if (actorPed == null || playerPed == null)
                return;

            // A dead target makes the tick loop poll only every 3 seconds instead of spinning.
            if (actorPed.IsDead)
            {
                Wait(3000);
                return;
            }

            // An empty pool backs off for 5 seconds; aborted routines clear it, which idles the
            // script here.
            if (!ActiveExtraActions.Any())
            {
                Wait(5000);
                return;
            }

            // The reference is kept so that the later comparison detects a list that was replaced
            // during the delay, not merely changed.
            List<ExtraAction> actions = ActiveExtraActions;
            Wait(ExtraActionDelay);

            // The delay can be long, so both peds and the setting are checked again afterwards.
            // Before them: the chase it waited for (the same target's profile, still running) and
            // an action to draw.
            if (actions != ActiveExtraActions || !TargetAI.IsRunning || !actions.Any())
                return;

            if (actorPed.IsDead)
                return;

            if (playerPed.IsDead)
                return;

            if (!Settings.ExtraActionsEnabled)
                return;

            CurrentAction = RandomAction();

            // Any enum value without its own case falls through to CallCops.
            switch (CurrentAction)
            {
                case ExtraAction.CallCops:
                    CallCops();
                    break;

                case ExtraAction.CallBackup:
                    CallBackup();
                    break;

                case ExtraAction.PhoneHack:
                    PhoneHack();
                    break;

                case ExtraAction.CarHack:
                    CarHack();
                    break;

                case ExtraAction.SuicideVest:
                    SuicideVest();
                    break;

                default:
                    CallCops();
                    break;
            }
        }

        public static void ClearExtraActions()
        {
            ActiveExtraActions.Clear();
        }

        private static ExtraAction RandomAction()
        {
            // Start has already ruled out an empty list before this is reached.
            return RandomHelper.RandomElement(ActiveExtraActions);
        }

        /// <summary>
        /// Returns false only while the target is alive and ragdolling. Callers loop on Wait(1000)
        /// until it returns true, so the phone is never attached or removed mid-ragdoll. A null or
        /// dead target returns true so those loops cannot hang on a missing ped.
        /// </summary>
        private static bool checkPedState()
        {
            Ped target = Target.Ped;
            if (target == null || target.IsDead)
            {
                return true;
            }
            return !target.IsRagdoll;
        }

        /// <summary>
        /// Runs `times` rounds of four subtitles, 250 ms each, alternating white and red colour
        /// codes. For example, times 7 shows 28 subtitles over about 7 seconds. Abort and target
        /// death are tested before each round and before each later flash, so either cuts the
        /// warning short within one flash.
        /// </summary>
        private static void FlashWarning(string text, int times)
        {
            Ped actorPed = Target.Ped;

            for (int i = 0; i < times && !TargetAI.IsAborted && !actorPed.IsDead; i++)
            {
                for (int flash = 0; flash < 4; flash++)
                {
                    if (flash > 0 && (actorPed.IsDead || TargetAI.IsAborted))
                        return;

                    MessageDisplay.ShowSubtitle((flash % 2 == 0 ? "~w~" : "~r~") + text);
                    Wait(250);
                }
            }
        }

        #region ExtraActions
        public static void CallCops()
        {
            MG_Log.Write("ExtraAction: Target is calling the Police.");

            Ped actorPed = Target.Ped;
            Ped playerPed = PlayerState.Ped;

            // Waits out a ragdoll before the call starts; the 1 s poll has no limit.
            while (!checkPedState())
                Wait(1000);

            if (actorPed.IsDead)
                return;

            if (playerPed.IsDead)
                return;

            PhoneInteraction.PlayTalkAnimation(actorPed);
            PhoneInteraction.AttachPhone(actorPed);

            // An abort right after the phone appears undoes the phone and empties the pool, so
            // Start idles instead of drawing again.
            if (TargetAI.IsAborted)
            {
                PhoneInteraction.StopPhoneInteraction(actorPed);
                ActiveExtraActions.Clear();
                return;
            }

            // This pause happens only in the police call, before the sound and warning begin.
            Wait(1500);

            AudioPlayer.Play(callSoundPath, 1, false);
            FlashWarning(Localization.Get("WarningCallingPolice"), 7);

            while (!checkPedState())
                Wait(1000);

            // The phone is removed before the death and abort checks, so it is gone whichever way
            // the routine ends after the warning.
            PhoneInteraction.StopPhoneInteraction(actorPed);

            if (playerPed.IsDead)
                return;

            if (actorPed.IsDead)
                return;

            if (TargetAI.IsAborted)
            {
                ActiveExtraActions.Clear();
                return;
            }

            // The report happens only when both peds survived the call and no abort came.
            PlayerState.ReportToPolice();
            // Only a completed call removes its entry; every earlier return leaves it to be drawn
            // again.
            ActiveExtraActions.Remove(CurrentAction);
        }

        public static void CallBackup()
        {
            MG_Log.Write("ExtraAction: Target is calling backup reinforcements.");

            Ped actorPed = Target.Ped;
            Ped playerPed = PlayerState.Ped;

            while (!checkPedState())
                Wait(1000);

            if (actorPed.IsDead)
                return;

            if (playerPed.IsDead)
                return;

            PhoneInteraction.PlayTalkAnimation(actorPed);
            PhoneInteraction.AttachPhone(actorPed);

            if (TargetAI.IsAborted)
            {
                PhoneInteraction.StopPhoneInteraction(actorPed);
                ActiveExtraActions.Clear();
                return;
            }

            FlashWarning(Localization.Get("WarningCallingBackup"), 7);

            while (!checkPedState())
                Wait(1000);

            PhoneInteraction.StopPhoneInteraction(actorPed);

            if (playerPed.IsDead)
                return;

            if (actorPed.IsDead)
                return;

            if (TargetAI.IsAborted)
            {
                ActiveExtraActions.Clear();
                return;
            }

            // The helicopter squad spawns under the same conditions the police report needs.
            HelicopterSquad.Spawn();
            ActiveExtraActions.Remove(CurrentAction);
        }

        public static void PhoneHack()
        {
            MG_Log.Write("ExtraAction: Target initiated phone hack.");

            Ped actorPed = Target.Ped;
            Ped playerPed = PlayerState.Ped;

            while (!checkPedState())
                Wait(1000);

            if (actorPed.IsDead)
                return;

            if (playerPed.IsDead)
                return;

            PhoneInteraction.PlayTalkAnimation(actorPed);
            PhoneInteraction.AttachPhone(actorPed);

            if (TargetAI.IsAborted)
            {
                PhoneInteraction.StopPhoneInteraction(actorPed);
                ActiveExtraActions.Clear();
                return;
            }

            FlashWarning(Localization.Get("WarningHackingPhone"), 7);

            while (!checkPedState())
                Wait(1000);

            PhoneInteraction.StopPhoneInteraction(actorPed);

            if (playerPed.IsDead)
                return;

            if (actorPed.IsDead)
                return;

            if (TargetAI.IsAborted)
            {
                ActiveExtraActions.Clear();
                return;
            }

            // The shot waits until the player is on foot, polling every 1.5 s; the loop also ends
            // if the player dies.
            while (playerPed.CurrentVehicle != null && playerPed.IsAlive)
                Wait(1500);

            // A target killed or a chase aborted during that wait fires no shot.
            if (actorPed.IsDead || TargetAI.IsAborted)
                return;

            // Fires a stun-gun round from 0.1 units above the player's head straight down onto it,
            // with 0 damage and the target as owner.
            Vector3 headPosition = Compatibility.GetBoneCoord(playerPed, (int)Bone.SkelHead);
            World.ShootSingleBullet(headPosition + new Vector3(0f, 0f, 0.1f), headPosition, 0, new WeaponAsset(WeaponHash.StunGun), actorPed, true, true, true, -1f);

            if (actorPed.IsDead)
                return;

            ActiveExtraActions.Remove(CurrentAction);
        }

        public static void CarHack()
        {
            MG_Log.Write("ExtraAction: Target initiated vehicle hack.");

            Ped actorPed = Target.Ped;
            Ped playerPed = PlayerState.Ped;

            // Waits until the player sits in a vehicle. The vehicle is captured here, before the
            // call, so the effect hits this one even if the player leaves it during the warning.
            while (playerPed.CurrentVehicle == null && playerPed.IsAlive)
                Wait(1500);

            Vehicle playerVehicle = playerPed.CurrentVehicle;

            while (!checkPedState())
                Wait(1000);

            if (actorPed.IsDead)
                return;

            if (playerPed.IsDead)
                return;

            PhoneInteraction.PlayTalkAnimation(actorPed);
            PhoneInteraction.AttachPhone(actorPed);

            if (TargetAI.IsAborted)
            {
                PhoneInteraction.StopPhoneInteraction(actorPed);
                ActiveExtraActions.Clear();
                return;
            }

            FlashWarning(Localization.Get("WarningHackingCar"), 7);

            while (!checkPedState())
                Wait(1000);

            PhoneInteraction.StopPhoneInteraction(actorPed);

            if (playerPed.IsDead)
                return;

            if (actorPed.IsDead)
                return;

            if (TargetAI.IsAborted)
            {
                ActiveExtraActions.Clear();
                return;
            }

            // This is null only when the wait above ended by the player's death, which the earlier
            // IsDead check already returns on.
            if (playerVehicle != null)
            {
                // Engine health is set to -4000 and the engine is switched off, then petrol tank
                // health is set to 0 and the handbrake engaged.
                Function.Call(Hash.SET_VEHICLE_ENGINE_HEALTH, playerVehicle, -4000);
                Function.Call(Hash.SET_VEHICLE_ENGINE_ON, playerVehicle, false, true, false);
                Function.Call(Hash.SET_VEHICLE_PETROL_TANK_HEALTH, playerVehicle, 0);
                Function.Call(Hash.SET_VEHICLE_HANDBRAKE, playerVehicle, true);
            }

            if (actorPed.IsDead)
                return;

            ActiveExtraActions.Remove(CurrentAction);
        }

        public static void SuicideVest()
        {
            MG_Log.Write("ExtraAction: Target activated suicide vest!");

            MessageDisplay.ShowSubtitle("A 1");

            Ped actorPed = Target.Ped;
            Ped playerPed = PlayerState.Ped;

            // Same ragdoll wait and death checks as the other routines before the phone comes out.
            while (!checkPedState())
                Wait(1000);

            if (actorPed.IsDead)
                return;

            if (playerPed.IsDead)
                return;

            MessageDisplay.ShowSubtitle("A 2");
            PhoneInteraction.PlayTalkAnimation(actorPed);
            PhoneInteraction.AttachPhone(actorPed);

            if (TargetAI.IsAborted)
            {
                PhoneInteraction.StopPhoneInteraction(actorPed);
                ActiveExtraActions.Clear();
                return;
            }

            FlashWarning(Localization.Get("WarningRemoteDetonation"), 7);

            while (!checkPedState())
                Wait(1000);

            PhoneInteraction.StopPhoneInteraction(actorPed);

            if (playerPed.IsDead)
                return;

            if (actorPed.IsDead)
                return;

            if (TargetAI.IsAborted)
            {
                ActiveExtraActions.Clear();
                return;
            }

            // The routine checks the target again after the explosions. If the target died, the
            // entry stays in the pool.
            MarkedTargets.ExplodeTrackedPeds();

            if (actorPed.IsDead)
                return;

            ActiveExtraActions.Remove(CurrentAction);
            ActiveExtraActions.Remove(CurrentAction);
        }
        #endregion
    }
}
