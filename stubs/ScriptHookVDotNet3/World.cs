// Stand-in for ScriptHookVDotNet 3 (GTA.World): the in-memory world. It starts with only the player; peds,
// vehicles, props and blips exist from their creation until deleted. Streets form a 100 m grid: lines
// x = 100*i are avenues, lines y = 100*j are streets. Explosions and bullets deal damage; markers draw
// nothing, as there is no renderer; each frame moves peds along their tasks and revives a dead player.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GTA.Math;

namespace GTA
{
    public static class World
    {
        internal static readonly List<Entity> entities = new List<Entity>();
        internal static readonly List<Blip> blips = new List<Blip>();
        internal static readonly List<PedGroup> groups = new List<PedGroup>();
        internal static Random Random = new Random(1);
        static int nextHandle;
        static Vector3 waypoint;

        internal static int NewHandle() => ++nextHandle;

        internal static void Reset()
        {
            entities.Clear();
            blips.Clear();
            groups.Clear();
            Random = new Random(1);
            nextHandle = 0;
            playerDiedAt = -1;
            waypoint = Vector3.Zero;
            RenderingCamera = null;
        }

        public static Ped CreatePed(Model model, Vector3 position, float heading = 0f)
        {
            if (!model.IsPed) return null;
            var p = new Ped(NewHandle(), model, position, heading);
            entities.Add(p);
            return p;
        }

        public static Vehicle CreateVehicle(Model model, Vector3 position, float heading = 0f)
        {
            if (!model.IsVehicle) return null;
            var v = new Vehicle(NewHandle(), model, position, heading);
            entities.Add(v);
            return v;
        }

        public static Prop CreateProp(Model model, Vector3 position, bool dynamic, bool onGround)
        {
            if (!model.IsProp) return null;
            var p = new Prop(NewHandle(), model, position);
            entities.Add(p);
            return p;
        }

        internal static Blip AddBlip(Entity entity, Vector3 position)
        {
            var b = new Blip(NewHandle(), entity, position);
            blips.Add(b);
            return b;
        }

        public static Blip CreateBlip(Vector3 position) => AddBlip(null, position);

        static T[] Nearby<T>(Vector3 position, float radius, Model[] models, Entity except) where T : Entity
            => entities.OfType<T>().Where(e => e != except && e.Position.DistanceTo(position) <= radius
                && (models == null || models.Length == 0 || models.Contains(e.Model))).ToArray();

        public static Ped[] GetNearbyPeds(Ped ped, float radius, params Model[] models) => Nearby<Ped>(ped.Position, radius, models, ped);

        public static Vehicle[] GetNearbyVehicles(Vector3 position, float radius, params Model[] models) => Nearby<Vehicle>(position, radius, models, null);

        public static Prop[] GetAllProps(params Model[] models) => entities.OfType<Prop>().Where(e => models.Length == 0 || models.Contains(e.Model)).ToArray();

        public static float GetDistance(Vector3 from, Vector3 to) => from.DistanceTo(to);

        /// <summary>The nearest point on the street grid; a point already on a street stays where it is.</summary>
        public static Vector3 GetNextPositionOnStreet(Vector3 position, bool free = false)
        {
            float gx = (float)System.Math.Round(position.X / 100f) * 100f, gy = (float)System.Math.Round(position.Y / 100f) * 100f;
            return System.Math.Abs(position.X - gx) <= System.Math.Abs(position.Y - gy)
                ? new Vector3(gx, position.Y, position.Z) : new Vector3(position.X, gy, position.Z);
        }

        /// <summary>The nearest street point moved 4 m toward the side the input lies on.</summary>
        public static Vector3 GetNextPositionOnSidewalk(Vector3 position)
        {
            Vector3 s = GetNextPositionOnStreet(position);
            Vector3 d = position - s;
            if (d.Length() < 0.01f) d = new Vector3(1f, 0f, 0f);
            return s + d.Normalized * 4f;
        }

        public static string GetStreetName(Vector2 position)
        {
            int ax = (int)System.Math.Round(position.X / 100f), sy = (int)System.Math.Round(position.Y / 100f);
            return System.Math.Abs(position.X - ax * 100f) <= System.Math.Abs(position.Y - sy * 100f) ? $"Avenue {ax}" : $"Street {sy}";
        }

        /// <summary>Vector3.Zero when no waypoint is set.</summary>
        public static Vector3 WaypointPosition
        {
            get => waypoint;
            set => waypoint = value;
        }

        /// <summary>Kills every ped and destroys every vehicle within the radius; the owner is recorded as the damager.</summary>
        public static void AddExplosion(Vector3 position, ExplosionType type, float radius, float shake, Ped owner = null, bool audible = true, bool invisible = false)
        {
            foreach (Entity e in entities.Where(e => (e is Ped || e is Vehicle) && e.IsAlive && e.Position.DistanceTo(position) <= radius).ToList())
            {
                e.Damage(int.MaxValue / 2, owner);
                if (e is Vehicle v) v.engineHealth = -4000f;
            }
        }

        /// <summary>Hits the living ped nearest to the target point (within 1 m): damage, and a stun gun stuns it for 3 s.</summary>
        public static void ShootSingleBullet(Vector3 from, Vector3 to, int damage, WeaponAsset weapon, Ped owner = null,
            bool audible = true, bool invisible = false, bool ignore = false, float speed = -1f)
        {
            Ped hit = entities.OfType<Ped>().Where(p => p.IsAlive && (p.Position + new Vector3(0f, 0f, 0.6f)).DistanceTo(to) <= 1f)
                .OrderBy(p => p.Position.DistanceTo(to)).FirstOrDefault();
            if (hit == null) return;
            hit.Damage(damage, owner);
            if (weapon.Hash == (int)WeaponHash.StunGun) hit.stunnedUntil = Game.GameTime + 3000;
        }

        /// <summary>Draws nothing: there is no renderer here, so a marker leaves no trace.</summary>
        public static void DrawMarker(MarkerType type, Vector3 position, Vector3 direction, Vector3 rotation, Vector3 scale, Color color) { }

        /// <summary>The script camera being rendered; null means the gameplay camera. No script creates cameras here.</summary>
        public static Camera RenderingCamera { get; set; }

        public static void DestroyAllCameras() => RenderingCamera = null;

        public static RelationshipGroup AddRelationshipGroup(string name) => new RelationshipGroup(Game.GenerateHash(name));

        /// <summary>After the "wasted" screen a dead player comes back at the hospital: full health, no stars.
        /// Checked between frames (HostRuntime.RunFrame), so every script ticks at least once while the player is dead.</summary>
        public const int RespawnMs = 10000;
        static int playerDiedAt = -1;

        internal static void RespawnPlayer()
        {
            Ped me = Game.Player.Character;
            if (me.IsAlive) playerDiedAt = -1;
            else if (playerDiedAt < 0) playerDiedAt = Game.GameTime;
            else if (Game.GameTime - playerDiedAt >= RespawnMs)
            {
                me.Health = me.MaxHealth;
                me.Position = new Vector3(340f, -1400f, 30f);
                Game.Player.WantedLevel = 0;
            }
        }

        /// <summary>One frame of movement: attached entities follow their holder; ped tasks move peds or the vehicle they drive.</summary>
        internal static void Update(float seconds)
        {
            foreach (Ped p in entities.OfType<Ped>().ToList())
            {
                TaskInvoker t = p.Task;
                if (t.EndsAt >= 0 && Game.GameTime >= t.EndsAt) t.ClearAll();
                if (p.IsDead || p.IsBeingStunned || t.Speed <= 0f) continue;
                Vector3 from = p.Position, goal = t.Destination;
                float step = t.Speed * seconds;
                switch (t.Current)
                {
                    case "FleeFrom":
                        Vector3 away = from - (t.Target?.Position ?? goal);
                        if (away.Length() < 0.01f) away = p.ForwardVector;
                        goal = from + away.Normalized * (step + 1f);
                        break;
                    case "Combat":
                    case "VehicleFollow":
                        if (t.Target == null || t.Target.IsDead || from.DistanceTo(t.Target.Position) < 10f) continue;
                        goal = t.Target.Position;
                        break;
                    case "WanderAround":
                        double a = Game.GameTime / 5000.0;
                        goal = t.Destination + new Vector3((float)System.Math.Cos(a), (float)System.Math.Sin(a), 0f) * (t.Radius / 2f);
                        break;
                    case "CruiseWithVehicle":
                        goal = from + p.ForwardVector * (step + 1f);
                        break;
                }
                Entity mover = p.CurrentVehicle != null && p.CurrentVehicle.Driver == p ? (Entity)p.CurrentVehicle : p.CurrentVehicle == null ? p : null;
                if (mover == null) continue;
                Vector3 d = goal - from;
                d.Z = 0f;
                if (d.Length() < 0.01f) continue;
                mover.Position = from + d.Normalized * System.Math.Min(step, d.Length());
                mover.Heading = (float)(System.Math.Atan2(-d.X, d.Y) * 180 / System.Math.PI);
                if (mover != p) p.Heading = mover.Heading;
                if ((t.Current == "RunTo" || t.Current == "FollowNavMeshTo") && mover.Position.DistanceTo(goal) < 0.5f) t.ClearAll();
            }
        }
    }
}
