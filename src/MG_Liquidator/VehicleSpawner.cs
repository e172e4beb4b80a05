/*
 * Static helpers for choosing, spawning and filling vehicles near peds. FindNearerVehicle scans
 * vehicles within 100 units of one ped and keeps the closest usable car that is nearer to that ped
 * than to the other ped. CreateVehicle and CreatePassenger each request a model, spawn the entity,
 * release the model and register the vehicle with EnemyVehicleTracker. CreatePassenger relies on
 * GetFreeSeats, which relies on HasFreeSeat.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MG_Liquidator
{
	public static class VehicleSpawner
	{
		public static Vehicle FindNearerVehicle(Ped ped, Ped otherPed)
		{
			Vehicle[] vehicles = World.GetNearbyVehicles(ped.Position, 100f, Array.Empty<Model>());
			// The starting value is far above the 100 search radius, so the first qualifying
			// vehicle always replaces it.
			float bestDistance = 9999f;
			Vehicle best = null;
			foreach (Vehicle vehicle in vehicles)
			{
				bool usable;
				if (vehicle.IsAlive && !vehicle.IsOnFire && !vehicle.IsUpsideDown && vehicle.IsDriveable && !vehicle.Model.IsTrain && !vehicle.Model.IsHelicopter && !vehicle.Model.IsPlane)
				{
					usable = !vehicle.Model.IsBoat;
				}
				else
				{
					usable = false;
				}
				if (usable)
				{
					float distanceToPed = Vector2.Distance((Vector2)vehicle.Position, (Vector2)ped.Position);
					float distanceToOther = Vector2.Distance((Vector2)vehicle.Position, (Vector2)otherPed.Position);
					// A vehicle 10 units from ped and 8 from otherPed is skipped; returns null
					// when none qualify.
					if (bestDistance > distanceToPed && distanceToOther > distanceToPed)
					{
						best = vehicle;
						bestDistance = distanceToPed;
					}
				}
			}
			return best;
		}

		public static Vehicle CreateVehicle(Vector3 position, float radius, string modelName)
		{
			Model model = new Model(modelName);
			model.Request(500);
			// Spawns at the street position nearest a random point within radius, heading 0.
			Vehicle vehicle = World.CreateVehicle(model, World.GetNextPositionOnStreet(position.Around(radius), false), 0f);
			Function.Call(Hash.SET_VEHICLE_ON_GROUND_PROPERLY, new InputArgument[]
			{
				vehicle
			});
			model.MarkAsNoLongerNeeded();
			EnemyVehicleTracker.TrackVehicle(vehicle);
			return vehicle;
		}

		public static bool HasFreeSeat(Vehicle vehicle)
		{
			return Function.Call<bool>(Hash.ARE_ANY_VEHICLE_SEATS_FREE, new InputArgument[]
			{
				vehicle
			});
		}

		public static List<VehicleSeat> GetFreeSeats(Vehicle vehicle)
		{
			List<VehicleSeat> freeSeats = new List<VehicleSeat>();
			if (HasFreeSeat(vehicle))
			{
				// Driver comes first, so an empty vehicle gets its passenger in the driver seat.
				List<VehicleSeat> seats = new List<VehicleSeat>();
				seats.Add(VehicleSeat.Driver);
				seats.Add(VehicleSeat.LeftRear);
				seats.Add(VehicleSeat.RightRear);
				seats.Add(VehicleSeat.RightFront);
				foreach (VehicleSeat seat in seats)
				{
					if (vehicle.IsSeatFree(seat))
					{
						freeSeats.Add(seat);
					}
				}
			}
			return freeSeats;
		}

		public static Ped CreatePassenger(Vehicle vehicle, string modelName)
		{
			Model model = new Model(modelName);
			model.Request(500);
			List<VehicleSeat> freeSeats = GetFreeSeats(vehicle);
			Ped ped = null;
			// With no free seat the ped stays null, yet the model is released and the vehicle
			// still tracked.
			if (freeSeats.Any())
			{
				ped = vehicle.CreatePedOnSeat(freeSeats[0], model);
			}
			model.MarkAsNoLongerNeeded();
			EnemyVehicleTracker.TrackVehicle(vehicle);
			return ped;
		}
	}
}
