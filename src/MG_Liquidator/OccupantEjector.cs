/*
 * Makes every occupant of a vehicle leave it at once, then later hands each one back to the game,
 * set to flee from Target.Ped. EjectOccupants stores the peds in the shared static EjectedPeds
 * list and sets HasPendingPeds. While that flag is set, each tick waits two seconds and runs
 * ReleaseEjectedPeds, which releases the peds that are ready and keeps the rest for later ticks.
 * Reset drops all pending peds without releasing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GTA;
using GTA.Native;
using SelnoBex;

namespace MG_Liquidator
{
    internal class OccupantEjector : Script
    {
        public OccupantEjector()
        {
            Tick += OnTick;
        }
        private void OnTick(object sender, EventArgs e)
        {
            if (HasPendingPeds)
            {
                // Pauses only this script, giving occupants time to climb out before the first
                // release pass.
                Script.Wait(2000);
                ReleaseEjectedPeds();
            }
        }
        public static void EjectOccupants(Vehicle vehicle)
        {
            Ped[] p = vehicle.Occupants;
            if (p.Length > 0)
            {
                foreach (Ped occupant in p)
                {
                    occupant.Task.ClearAllImmediately();
                    occupant.Task.LeaveVehicle(vehicle, false);
                    EjectedPeds.Add(occupant);
                }
                HasPendingPeds = true;
            }
        }
        public static void Reset()
        {
            HasPendingPeds = false;
            EjectedPeds = new List<Ped>();
        }
        public static void ReleaseEjectedPeds()
        {
            List<Ped> p = new List<Ped>();
            // A ped still in a vehicle (unless dead there), ragdolling, getting up, being jacked or
            // stunned is skipped until a later pass; the others are released in this one.
            foreach (Ped ped in EjectedPeds)
            {
                if (ped.CurrentVehicle != null && ped.IsAlive)
                {
                    continue;
                }
                if (ped.IsRagdoll)
                {
                    continue;
                }
                if (ped.IsGettingUp)
                {
                    continue;
                }
                if (ped.IsBeingJacked)
                {
                    continue;
                }
                if (ped.IsBeingStunned)
                {
                    continue;
                }
                ped.IsPersistent = false;
                ped.Task.FleeFrom(Target.Ped, -1);
                // Set together with IsPersistent false, so the game may clean up the ped while it
                // is still fleeing.
                ped.KeepTaskWhenMarkedAsNoLongerNeeded = true;
                p.Add(ped);
                Function.Call(unchecked((Hash)(-4932030039357269829L)), ped);
            }
            // Except also collapses duplicates, so a ped added by two ejections remains listed
            // only once.
            EjectedPeds = EjectedPeds.Except(p).ToList();
            if (EjectedPeds.Count == 0)
            {
                // Clearing the flag stops OnTick from waiting and polling again.
                HasPendingPeds = false;
            }
        }
        public static List<Ped> EjectedPeds { get; set; } = new List<Ped>();
        public static bool HasPendingPeds { get; set; } = false;
    }
}
