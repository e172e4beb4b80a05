using System;
using GTA;
using GTA.Native;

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
                PhoneContact.Available = true;
            }
            // Phone, menu and contact are created in this order; the contact is registered after
            // the phone exists.
            Phone.Initialize();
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
                if (Job.IsActive && !Job.IsCompleted)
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
                if (Phone.CallRequested && !Phone.CallInProgress)
                {
                    // Marks the call as handled so the branch runs once per request; both flags
                    // are cleared afterwards even when the player is on the phone and nothing
                    // happens.
                    Phone.CallInProgress = true;

                    if (!PlayerState.IsUsingCellphone)
                    {
                        // Cancellation wins over resuming; an active job is only resumed once the
                        // briefing was accepted.
                        if (Contract.IsCancelled)
                        {
                            Job.Abort();
                        }
                        else if (Job.IsActive)
                        {
                            if (Briefing.IsAccepted)
                            {
                                MissionState.SetStage(Stage.Started);
                                Job.Continue();
                            }
                        }
                        else
                        {
                            Job.Offer();
                        }
                    }

                    Phone.CallInProgress = false;
                    Phone.CallRequested = false;
                }

                if (Job.IsCompleted)
                {
                    Job.Finish();
                }
                else if (Job.IsActive)
                {
                    if (TargetFinder.HasArea)
                    {
                        if (TargetFinder.TargetFound)
                        {
                            TargetChecker.Check();
                        }
                        else if (Contract.HasTarget)
                        {
                            Contract.TrackTarget();
                        }
                        else if (Game.GameTime > lastSearchTime + 1000)
                        {
                            TargetFinder.SearchTarget();
                            lastSearchTime = Game.GameTime;
                        }
                    }
                    else if (Game.GameTime > lastSearchTime + 1000)
                    {
                        TargetFinder.SearchArea();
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
            TargetFinder.Cleanup();
            Targets.Cleanup();
            TargetAI.Cleanup();
            TargetAIActions.Cleanup();
            VehicleManager.Cleanup();
            Props.Cleanup();
            Audio.Cleanup();
            DeathHandler.Cleanup();
            CameraManager.Cleanup();
            Escort.Cleanup();
            Blips.Cleanup();
            TargetChecker.Cleanup();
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
