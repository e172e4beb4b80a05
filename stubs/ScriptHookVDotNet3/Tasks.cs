// Stand-in for ScriptHookVDotNet 3 (GTA.TaskInvoker): each task call records itself on the ped; the
// world's per-frame update then moves the ped (or the vehicle it drives) a little toward or away from
// the task's target.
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

        public void ClearAnimation(string animDict, string animName)
        {
            if (Animation == animDict + "/" + animName) Animation = "";
        }

        internal void ClearSecondary() => Animation = "";

        public void PlayAnimation(string animDict, string animName, float blendInSpeed, float blendOutSpeed, int duration, AnimationFlags flags, float playbackRate)
            => Animation = animDict + "/" + animName;

        public void Combat(Ped target, TaskCombatFlags combatFlags = TaskCombatFlags.None, TaskThreatResponseFlags threatResponseFlags = TaskThreatResponseFlags.None)
            => Set("Combat", target, target?.Position ?? ped.Position, 5f);

        public void FleeFrom(Ped ped, int duration = -1) => Set("FleeFrom", ped, ped?.Position ?? this.ped.Position, 5f, duration);

        public void WanderAround(Vector3 position, float radius) => Set("WanderAround", null, position, 1.5f, -1, radius);

        public void RunTo(Vector3 position, bool ignorePaths = false, int timeout = -1) => Set("RunTo", null, position, 5f, timeout);

        public void FollowNavMeshTo(Vector3 position) => Set("FollowNavMeshTo", null, position, 1.5f);

        public void LeaveVehicle(Vehicle vehicle, bool closeDoor)
        {
            if (vehicle == null || ped.CurrentVehicle == vehicle) ped.LeaveVehicle();
            Set("None", null, Vector3.Zero, 0f);
        }

        public void CruiseWithVehicle(Vehicle vehicle, float speed, VehicleDrivingFlags drivingFlags = VehicleDrivingFlags.FollowTraffic)
            => Set("CruiseWithVehicle", vehicle, vehicle?.Position ?? ped.Position, speed);
    }
}
