/*
 * Runs a contract mission loop: the constructor loads settings and saved state, registers the
 * action key, builds the menu and phone contact, and only then subscribes OnTick. On each tick
 * where the player is dead, an active, uncompleted contract is failed and the death is latched. On
 * each tick where the player is alive, a pending key press starts, continues or cancels a
 * contract, and an active mission is driven through arrival, target search, tracking and checking.
 * On the first living tick after a death, respawn handling runs. CleanupAll is a static reset of
 * mission, target, AI, audio, camera and squad state, with ped clean-up last.
 */
using System;
using GTA;
using GTA.Native;
using SelnoBex;

namespace MG_Liquidator
{
    public class Main : Script
    {
        /// <summary>
        /// Game time of the last arrival check or target search; the two share it, so together they
        /// run at most about once per 1000 ms, and with the start value of 0 the first one waits
        /// until game time passes 1000.
        /// </summary>
        private int lastSearchTime = 0;

        public Main()
        {
            Settings.Load();
            InitializePlayer();
            GameState.Load();
            // The phone contact is enabled only for a saved level above 0, and this is set before
            // the contact is initialized below.
            if (GameState.Level > 0)
            {
                PhoneContactScript.PhoneEnabled = true;
            }
            ActionKeyScript.RegisterKeyHandler();
            Menu.Create();
            PhoneContactScript.Initialize();

            Tick += OnTick;

            Function.Call((Hash)10887776491286634840UL, true);
        }

        private void OnTick(object sender, EventArgs e)
        {
            if (!PlayerState.IsAlive())
            {
                if (LiquidatorMission.MissionActive && !GameState.IsCompleted)
                {
                    GameState.SetStage(ContractStatus.Failed);
                    LiquidatorMission.Fail();
                }

                // The latch stays set through every dead tick and is cleared only on the first
                // living tick, so respawn handling runs once per death.
                if (!DeathHandler.WasDead)
                {
                    DeathHandler.WasDead = true;
                }
            }
            else
            {
                // Both flags are cleared after handling, so each press yields at most one action,
                // and a press made while the cellphone is in use is dropped rather than kept.
                if (ActionKeyScript.ActionRequested && !ActionKeyScript.ActionBlocked)
                {
                    ActionKeyScript.ActionBlocked = true;

                    if (!PlayerState.IsUsingCellphone)
                    {
                        // Cancellation is checked before the active state, so a cancelled mission
                        // is cancelled, not continued; an active mission with no found target
                        // ignores the press.
                        if (LiquidatorMission.IsCancelled)
                        {
                            LiquidatorMission.CancelMission();
                        }
                        else if (LiquidatorMission.MissionActive)
                        {
                            if (TargetFinder.TargetFound)
                            {
                                GameState.SetStage(ContractStatus.Accepted);
                                LiquidatorMission.Continue();
                            }
                        }
                        else
                        {
                            LiquidatorMission.StartNewContract();
                        }
                    }

                    ActionKeyScript.ActionBlocked = false;
                    ActionKeyScript.ActionRequested = false;
                }

                // Finish is called on every living tick for as long as the state reads completed,
                // and mission progress is skipped meanwhile.
                if (GameState.IsCompleted)
                {
                    LiquidatorMission.Finish();
                }
                else if (LiquidatorMission.MissionActive)
                {
                    if (TargetFinder.AreaReached)
                    {
                        if (TargetFinder.TargetFound)
                        {
                            TargetChecker.CheckTarget();
                        }
                        else if (LiquidatorMission.HasTarget)
                        {
                            LiquidatorMission.TrackTarget();
                        }
                        else if (Game.GameTime > lastSearchTime + 1000)
                        {
                            TargetFinder.SearchTarget();
                            lastSearchTime = Game.GameTime;
                        }
                    }
                    else if (Game.GameTime > lastSearchTime + 1000)
                    {
                        TargetFinder.CheckArrival();
                        lastSearchTime = Game.GameTime;
                    }
                }

                if (DeathHandler.WasDead)
                {
                    DeathHandler.OnRespawn();
                    DeathHandler.WasDead = false;
                    LiquidatorMission.Restore();
                }
                else
                {
                    // Runs on every living tick except the one that handles the respawn.
                    DeathHandler.Update();
                }
            }
        }

        /// <summary>
        /// Static, so menus or mission code can reset everything without a Main instance.
        /// </summary>
        public static void CleanupAll()
        {
            LiquidatorMission.Cleanup();
            TargetFinder.Cleanup();
            Target.Reset();
            TargetAI.Cleanup();
            TargetAI_ExtraActions.ClearExtraActions();
            EnemyVehicleTracker.Cleanup();
            PhoneInteraction.StopPhoneInteraction(PlayerState.Ped);
            AudioPlayer.Cleanup();
            DeathHandler.Cleanup();
            CameraManager.Cleanup();
            Bodyguards.Cleanup();
            LiquidatorMission.Cleanup();
            TargetChecker.ResetCheckFlag();
            // Squads, helicopter crews, ambushers, guards and passengers are handed to PedCleanup;
            // its clean-up runs last (after a kill it keeps them for the distance check and clears
            // the kill flag).
            Squads.Cleanup();
            SelnoBex.HelicopterSquad.Cleanup();
            SelnoBex.MarkedTargets.ClearMarkedPeds();
            AmbushSquad.Update();
            PedCleanup.Cleanup();
        }

        private static void InitializePlayer()
        {
            // The player is reset only when NeedsReset is set; otherwise the current state is
            // kept.
            if (PlayerState.NeedsReset)
            {
                PlayerState.Reset();
            }
        }
    }
}
