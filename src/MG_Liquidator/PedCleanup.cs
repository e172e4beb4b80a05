/*
 * Tracks peds in a static set shared by all callers and deletes them once the player is far enough
 * away, or all at once on demand. AddPed adds a ped and turns tracking on. While tracking is on,
 * each tick runs CheckDistances, which measures the ground-plane distance to the player ped and
 * deletes living peds beyond Distance_to_delete_alive (default 300) and dead ones beyond
 * Distance_to_delete_dead (default 100). Cleanup deletes every remaining ped and stops tracking.
 */
using GTA;
using GTA.Math;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MG_Liquidator
{
    internal class PedCleanup : Script
    {
        public static int Distance_to_delete_alive { get; set; } = 300;
        public static int Distance_to_delete_dead { get; set; } = 100;
        /// <summary>
        /// When true, the next Cleanup keeps every tracked ped and only resets this flag.
        /// </summary>
        public static bool TargetEliminatedJustNow { get; set;  } = false;
        private static bool isTracking = false;
        private static HashSet<Ped> trackedPeds = new HashSet<Ped>();
        public PedCleanup()
        {
            Tick += OnTick;
        }
        private void OnTick(object sender, EventArgs e)
        {
            if (isTracking)
            {
                CheckDistances();
            }
        }
        public static void AddPed(Ped ped)
        {
            trackedPeds.Add(ped);
            if (!isTracking)
            {
                isTracking = true;
            }
        }
        public static bool Contains(Ped ped)
        {
            return trackedPeds.Contains(ped); 
        }
        public static void Cleanup()
        {
            if (isTracking)
            {
                if(TargetEliminatedJustNow) { }
                else
                {
                    foreach (var ped in trackedPeds.ToList()) { if (ped.Exists()) { ped.Delete(); } }
                    isTracking = false;
                    trackedPeds.Clear();
                }
                TargetEliminatedJustNow = false;
            }
        }
        private static void CheckDistances()
        {
            // An empty set switches tracking off, so OnTick stops calling this until AddPed runs
            // again.
            if (trackedPeds.Any())
            {
                // The loop walks a copy because it removes entries from trackedPeds.
                foreach (var ped in trackedPeds.ToList())
                {
                    if (ped != null && ped.Exists())
                    {
                        // The Vector2 casts drop height, so a ped at (250, 0, 80) with the player
                        // at the origin is 250 away and stays alive.
                        float distance = Vector2.Distance((Vector2)PlayerState.Ped.Position, (Vector2)ped.Position);
                        if (ped.IsAlive)
                        {
                            if (distance > Distance_to_delete_alive)
                            {
                                trackedPeds.Remove(ped);
                                if (Compatibility.CurrentBlip(ped) != null)
                                {
                                    Compatibility.CurrentBlip(ped)?.Delete();
                                }
                                ped.Delete();
                            }
                        }
                        else
                        {
                            // A dead ped loses its blip at once but stays in the set until it is
                            // past the dead limit.
                            if (Compatibility.CurrentBlip(ped) != null)
                            {
                                Compatibility.CurrentBlip(ped)?.Delete();
                            }
                            if (distance > Distance_to_delete_dead)
                            {
                                trackedPeds.Remove(ped);
                                ped.Delete();
                            }
                        }
                    }
                    else if (ped != null)
                    {
                        // Peds that no longer exist are dropped from the set without a Delete
                        // call.
                        trackedPeds.Remove(ped);
                    }
                }
            }
            else
                isTracking = false;
            // The one-second wait keeps these checks to about once per second.
            Wait(1000);
        }
        public static void Reset()
        {
            // Resetting goes through Cleanup, so the TargetEliminatedJustNow rule also applies
            // here.
            Cleanup();
        }
    }
}
