/*
 * Keeps a static list of marked peds and, on each tick while marking is on and TargetAI.IsRunning,
 * blows up any marked ped that comes within trigger distance of the player. Before each blast it
 * plays a bomb sound and waits for it to finish, unless that ped is also near Target.Ped.
 * AddMarkedPed switches processing on, and ClearMarkedPeds switches it off, deletes blips and
 * releases persistence. Other static helpers explode living marked peds or nearby road vehicles on
 * demand, pausing half a second between blasts.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MG_Liquidator;

namespace SelnoBex
{
    public class MarkedTargets : Script
    {
        public MarkedTargets()
        {
            Tick += OnTick;
        }
        private void OnTick(object sender, EventArgs e)
        {
            if (MarkedPedsActive && TargetAI.IsRunning)
            {
                ProcessMarkedPeds();
            }
        }
        public static bool IsWithinTriggerDistance(Ped first, Ped second)
        {
            // Casting to Vector2 drops height, so distance is measured on the ground plane only.
            // The test is strict: with the default 7, a gap of 6.9 triggers and 7.0 does not.
            return (Vector2.Distance((Vector2)first.Position, (Vector2)second.Position) < TriggerDistance);
        }
        public static void Explode(Ped ped)
        {
            World.AddExplosion(ped.Position, ExplosionType.PlaneRocket, PedExplosionRadius, 1f, null, true, false);
            // Because Explode removes the ped from MarkedPeds, callers loop over a ToList copy.
            if (MarkedPeds.Contains(ped))
            {
                MarkedPeds.Remove(ped);
            }
        }
        public static void Explode(Vehicle vehicle)
        {
            World.AddExplosion(vehicle.Position, ExplosionType.PlaneRocket, VehicleExplosionRadius, 1f, null, true, false);
        }
        public static void AddMarkedPed(Ped ped)
        {
            // A ped added twice is listed twice, and each Explode removes only one entry.
            MarkedPeds.Add(ped);
            if (!MarkedPedsActive)
            {
                MarkedPedsActive = true;
            }
        }
        public static void ExplodeTrackedPeds()
        {
            foreach (Ped wantedPed in MarkedPeds.ToList())
            {
                if (wantedPed.IsAlive)
                {
                    Explode(wantedPed);
                    Script.Wait(500);
                }
            }
        }
        public static void ExplodeNearbyVehicles()
        {
            Ped companionPed = Target.Ped;
            foreach (Vehicle veh in World.GetNearbyVehicles(PlayerState.Ped.Position, 250f))
            {
                // The waits let the world change mid-loop, so the run stops once the companion
                // dies.
                if (companionPed.IsDead) break;
                // Skips trains, aircraft and boats, vehicles driven by the player or Target.Ped,
                // and any within 25 ground units of the companion. At level 25 or below, nothing
                // is exploded.
                if (veh != null && veh.IsAlive && !veh.Model.IsTrain && !veh.Model.IsHelicopter && !veh.Model.IsPlane && !veh.Model.IsBoat && veh.Driver != PlayerState.Ped && veh.Driver != Target.Ped && Vector2.Distance((Vector2)companionPed.Position, (Vector2)veh.Position) > 25f && Settings.GetLevel() > 25)
                {
                    Explode(veh);
                    Script.Wait(500);
                }
            }
        }
        public static void ClearMarkedPeds()
        {
            // Clearing the flag lets a ProcessMarkedPeds call that is waiting on the bomb sound
            // return instead of exploding.
            MarkedPedsActive = false;
            if (MarkedPeds.Count > 0)
            {
                foreach (Ped ped in MarkedPeds)
                {
                    Compatibility.CurrentBlip(ped)?.Delete();
                    ped.IsPersistent = false;
                }
                MarkedPeds.Clear();
            }
        }
        private static void ProcessMarkedPeds()
        {
            foreach (Ped wantedPed in MarkedPeds.ToList())
            {
                if (IsWithinTriggerDistance(wantedPed, PlayerState.Ped) || wantedPed.IsDead)
                {
                    if (wantedPed.IsDead)
                    {
                        // At level 75 or above, a dead marked ped is still exploded; below that it
                        // is only dropped from the list.
                        if (Settings.GetLevel() < 75)
                        {
                            MarkedPeds.Remove(wantedPed);
                            continue;
                        }
                    }
                    else
                    {
                        // A living ped near both the player and Target.Ped is skipped now and
                        // checked again on a later tick.
                        if (IsWithinTriggerDistance(wantedPed, Target.Ped)) continue;
                        AudioPlayer.Play(BombSoundPath, 0, false);
                        // The first loop waits for playback to start and the second for it to end,
                        // so the blast follows the sound; this tick blocks meanwhile.
                        while (!AudioPlayer.IsPlaying(0))
                        {
                            Script.Wait(100);
                        }
                        while (AudioPlayer.IsPlaying(0))
                        {
                            Script.Wait(100);
                        }
                        // Once the contract's clean-up has cleared the marked peds meanwhile, the
                        // loop goes no further.
                        if (!MarkedPedsActive) return;
                    }
                    Explode(wantedPed);
                    // Once the list is empty, processing stays off until AddMarkedPed is called
                    // again.
                    if (MarkedPeds.Count == 0)
                    {
                        MarkedPedsActive = false;
                    }
                }
            }
        }
        public static List<Ped> MarkedPeds { get; set; } = new List<Ped>();

        public static bool MarkedPedsActive { get; set; } = false;
        public static bool IsMarkedPedsAttack { get; set; } = false;
        public static int TriggerDistance { get; set; } = 7;
        public static int PedExplosionRadius { get; set; } = 10;
        public static int VehicleExplosionRadius { get; set; } = 15;

        private static string BombSoundPath = @"scripts\NORVIREL\SOUND\Bomb.mp3";

    }
    /// <summary>
    /// Holds the animation dictionary and clip name used for an in-car phone call.
    /// </summary>
    public static class PhoneAnimations
    {
        public static string Dictionary { get; } = "cellphone@in_car@ds";

        public static string CallInName { get; } = "cellphone_call_in";
    }
}
