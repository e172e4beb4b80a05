// Stand-in for ScriptHookVDotNet 3 (GTA.TaskInvoker): each task call records itself on the ped; the
// world's per-frame update then moves the ped (or the vehicle it drives) a little toward or away from
// the task's target. An animation is only recorded by name; leaving a vehicle happens at once.
using GTA.Math;

namespace GTA
{
    public sealed class TaskInvoker
    {
        readonly Ped ped;

        internal TaskInvoker(Ped ped) { this.ped = ped; }

        /// <summary>Stub only: name of the current task ("None" when idle), e.g. "FleeFrom", "Combat", "RunTo".</summary>
        public string Current { get; private set; } = "None";

        /// <summary>Stub only: the entity the current task is aimed at, if any.</summary>
        public Entity Target { get; private set; }

        /// <summary>Stub only: the position the current task moves to (or wanders around).</summary>
        public Vector3 Destination { get; private set; }

        /// <summary>Stub only: metres per second the task moves at; 0 for tasks that stand still.</summary>
        public float Speed { get; private set; }

        /// <summary>Stub only: game time at which the task ends by itself, or -1.</summary>
        internal int EndsAt { get; private set; } = -1;

        /// <summary>Stub only: the last animation played ("dict/name"), empty once cleared.</summary>
        public string Animation { get; private set; } = "";

        /// <summary>Radius of a WanderAround task.</summary>
        internal float Radius { get; private set; }

        internal void Set(string name, Entity target, Vector3 destination, float speed, int durationMs = -1, float radius = 0f)
        {
            Radius = radius;
            Current = name;
            Target = target;
            Destination = destination;
            Speed = speed;
            EndsAt = durationMs < 0 ? -1 : Game.GameTime + durationMs;
        }

        internal void ClearAll() { Set("None", null, Vector3.Zero, 0f); Animation = ""; }

        public void ClearAllImmediately() => ClearAll();

        public void ClearAnimation(string dictionary, string name)
        {
            if (Animation == dictionary + "/" + name) Animation = "";
        }

        internal void ClearSecondary() => Animation = "";

        public void PlayAnimation(string dictionary, string name, float blendIn, float blendOut, int duration, AnimationFlags flags, float rate)
            => Animation = dictionary + "/" + name;

        public void Combat(Ped target, TaskCombatFlags flags = TaskCombatFlags.None, TaskThreatResponseFlags response = TaskThreatResponseFlags.None)
            => Set("Combat", target, target?.Position ?? ped.Position, 5f);

        public void FleeFrom(Ped threat, int duration = -1) => Set("FleeFrom", threat, threat?.Position ?? ped.Position, 5f, duration);

        public void WanderAround(Vector3 position, float radius) => Set("WanderAround", null, position, 1.5f, -1, radius);

        public void RunTo(Vector3 position) => Set("RunTo", null, position, 5f);

        public void FollowNavMeshTo(Vector3 position) => Set("FollowNavMeshTo", null, position, 1.5f);

        public void LeaveVehicle(Vehicle vehicle, bool shut)
        {
            if (vehicle == null || ped.CurrentVehicle == vehicle) ped.LeaveVehicle();
            Set("None", null, Vector3.Zero, 0f);
        }

        public void CruiseWithVehicle(Vehicle vehicle, float speed, VehicleDrivingFlags flags = VehicleDrivingFlags.FollowTraffic)
            => Set("CruiseWithVehicle", vehicle, vehicle?.Position ?? ped.Position, speed);
    }
}
