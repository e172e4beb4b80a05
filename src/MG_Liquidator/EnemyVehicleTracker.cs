using System;
using System.Collections.Generic;
using System.Linq;
using GTA;
using GTA.Math;
using SelnoBex;

namespace MG_Liquidator;

/// <summary>
/// Owns the set of enemy vehicles and removes them, with their occupants and blips, by distance or
/// at mission end.
/// </summary>
public class EnemyVehicleTracker : Script
{
    public EnemyVehicleTracker()
    {
        Tick += OnTick;
    }
    private void OnTick(object sender, EventArgs e)
    {
        // Tracking starts with the first tracked vehicle; the distance pass then runs about once
        // per second, as PedCleanup's does.
        if (Enabled)
        {
            UpdateVehicles();
            Wait(1000);
        }
    }
    public static void TrackVehicle(Vehicle vehicle)
    {
        trackedVehicles.Add(vehicle);
        Enabled = true;
    }
    public static void ClearVehicles()
    {
        // When the target was just eliminated, the vehicles and the set are kept as they are.
        if (!PedCleanup.TargetEliminatedJustNow)
        {
            // Clear list safely by iterating over a copy
            foreach (var vehicle in trackedVehicles.ToArray())
            {
                if (vehicle != null)
                {
                    // First delete all occupants
                    if (vehicle.Occupants.Length > 0)
                    {
                        // Occupants go before the vehicle so no peds remain in the world without
                        // it.
                        foreach (var occupant in vehicle.Occupants)
                        {
                            occupant.Delete();
                        }
                    }
                    // Then delete blip
                    if (vehicle.CurrentBlip() != null)
                    {
                        vehicle.CurrentBlip()?.Delete();
                    }
                    // Finally delete the vehicle
                    vehicle.Delete();
                }
            }
            // This runs only after every vehicle has been deleted, so a later CleanupOrphanedBlips
            // sees an empty set and drops all blips.
            trackedVehicles.Clear();
        }
    }
    public static void UpdateVehicles()
    {
        // Iterates over a copy because vehicles are removed from the set inside the loop.
        foreach (var vehicle in trackedVehicles.ToArray())
        {
            CleanupOrphanedBlips();
            if (vehicle != null && vehicle.Exists())
            {
                // Remove the vehicle once the player is beyond the distance that fits its state,
                // unless an alive enemy is still inside
                bool shouldRemove = true; // Default to remove unless proven otherwise

                float distanceToClear;

                // Dead/exploded vehicle: drop its blip right away
                if (vehicle.IsDead)
                {
                    if (vehicle.CurrentBlip() != null)
                    {
                        vehicle.CurrentBlip()?.Delete();
                    }
                    distanceToClear = DeadVehicleClearDistance;
                }
                // No occupants at all
                else if (vehicle.Occupants.Length == 0)
                {
                    distanceToClear = EmptyVehicleClearDistance;
                }
                else
                {
                    // Occupied vehicle: keep it while an alive enemy is inside
                    distanceToClear = OccupiedVehicleClearDistance; // Default distance

                    foreach (var occupant in vehicle.Occupants)
                    {
                        // An occupant counts as an enemy only while a current target ped is set
                        // and the occupant is not one of the managed targets.
                        if (occupant != null && occupant.Exists() && Target.Ped != null &&
                            !PedCleanup.Contains(occupant) &&
                            occupant.IsAlive)
                        {
                            // Found at least one alive enemy
                            shouldRemove = false;
                            break;
                        }
                    }
                }

                // Remove once the player is far enough away
                if (shouldRemove && Vector2.Distance((Vector2)vehicle.Position, (Vector2)PlayerState.Ped.Position) > distanceToClear)
                {
                    // Remove blip immediately
                    if (vehicle.CurrentBlip() != null)
                    {
                        vehicle.CurrentBlip()?.Delete();
                    }
                    // Remove from list immediately
                    trackedVehicles.Remove(vehicle);
                    vehicle.Delete();
                }
            }
            else if (vehicle != null)
            {
                // Vehicle doesn't exist anymore, remove from list
                trackedVehicles.Remove(vehicle);
            }
        }
    }
    public static void CleanupOrphanedBlips()
    {
        // Remove blips for vehicles that are no longer tracked
        if (VehicleBlips.Any())
        {
            if (trackedVehicles.Any())
            {
                // Check if we have more blips than vehicles, clean up excess blips
                // Pruning happens only when there are more blips than tracked vehicles. With equal
                // or fewer blips, stray ones are left in place.
                if (VehicleBlips.Count > trackedVehicles.Count)
                {
                    // Remove blips that don't belong to any tracked vehicle
                    foreach (var blip in VehicleBlips.ToArray())
                    {
                        if (blip != null)
                        {
                            // Check if this blip belongs to any tracked vehicle
                            bool blipOrphaned = true;
                            foreach (var vehicle in trackedVehicles.ToArray())
                            {
                                // A blip survives only if it is the first blip attached to some
                                // tracked vehicle.
                                if (blip.Equals(vehicle.CurrentBlip()))
                                {
                                    blipOrphaned = false;
                                    break;
                                }
                            }
                            
                            if (blipOrphaned)
                            {
                                VehicleBlips.Remove(blip);
                                blip.Delete();
                            }
                        }
                    }
                }
            }
            else
            {
                // No vehicles in list, clean up all blips
                foreach (var blip in VehicleBlips)
                {
                    if (blip != null)
                    {
                        blip.Delete();
                    }
                }
                VehicleBlips.Clear();
            }
        }
    }
    public static void Cleanup()
    {
        // ClearVehicles must run first so its emptied set lets the blip pass remove every blip.
        ClearVehicles();
        CleanupOrphanedBlips();
    }
    public static bool Enabled { get; set; } = false;
    public static List<Blip> VehicleBlips { get; set; } = new List<Blip>();
    public static int DeadVehicleClearDistance { get; set; } = 100;
    public static int EmptyVehicleClearDistance { get; set; } = 200;
    public static int OccupiedVehicleClearDistance { get; set; } = 650;
    private static HashSet<Vehicle> trackedVehicles = new HashSet<Vehicle>();
}
