// Stand-in for ScriptHookVDotNet 3 (GTA.Native.Function, InputArgument): native calls by hash, with
// arguments of the types src passes. Every call is appended to Function.Log; the natives src reads back
// or whose effect it reads back are computed from or applied to the in-memory world, all others only log
// and return the type's default. So the two bool natives the mod calls by raw hash, 0x997ABD671D25CA0B
// and 0x20CE80B0C2BF4ACC, answer false: the world has no such state.
using System;
using System.Collections.Generic;
using System.Linq;
using GTA.Math;

namespace GTA.Native
{
    /// <summary>
    /// Invoke logs each call with its arguments and the game time before it dispatches. Arguments
    /// are read leniently: a missing index gives null, 0, 0f or false, and an entity may be passed
    /// as the entity, the player or an int handle.
    /// </summary>
    public sealed class InputArgument
    {
        public InputArgument(object value) { Value = value; }

        public object Value { get; }

        public static implicit operator InputArgument(bool v) => new InputArgument(v);
        public static implicit operator InputArgument(int v) => new InputArgument(v);
        public static implicit operator InputArgument(float v) => new InputArgument(v);
        public static implicit operator InputArgument(string v) => new InputArgument(v);
        public static implicit operator InputArgument(Entity v) => new InputArgument(v);
        public static implicit operator InputArgument(Player v) => new InputArgument(v);

        public override string ToString() => Value is Entity e ? "#" + e.Handle : Value is Player ? "player" : Value is string s ? "\"" + s + "\"" : Value?.ToString() ?? "null";
    }

    /// <summary>Stub only: one logged native call.</summary>
    public sealed class NativeCall
    {
        internal NativeCall(Hash hash, object[] args, int gameTime) { Hash = hash; Args = args; GameTime = gameTime; }

        public Hash Hash { get; }
        public object[] Args { get; }
        public int GameTime { get; }

        public override string ToString() => $"{(Enum.IsDefined(typeof(Hash), Hash) ? Hash.ToString() : "0x" + ((ulong)Hash).ToString("X16"))}({string.Join(", ", Args.Select(a => new InputArgument(a).ToString()))})";
    }

    public static class Function
    {
        /// <summary>Stub only: every native called, in order; cleared by HostRuntime.Reset.</summary>
        public static readonly List<NativeCall> Log = new List<NativeCall>();

        public static void Call(Hash hash, params InputArgument[] args) => Invoke(hash, args);

        public static T Call<T>(Hash hash, params InputArgument[] args)
        {
            object r = Invoke(hash, args);
            if (r == null) return default(T);
            if (r is T t) return t;
            return (T)Convert.ChangeType(r, typeof(T));
        }

        static object Invoke(Hash hash, InputArgument[] a)
        {
            Log.Add(new NativeCall(hash, a.Select(x => x?.Value).ToArray(), Game.GameTime));
            switch (hash)
            {
                case Hash.GET_HASH_KEY: return Game.GenerateHash(Str(a, 0));
                case Hash.IS_PED_IN_ANY_VEHICLE: return Ped(a, 0)?.CurrentVehicle != null;
                case Hash.IS_PED_RUNNING_MOBILE_PHONE_TASK: return Ped(a, 0) == Game.Player.Character && HostRuntime.PhoneOut;
                case Hash.ARE_ANY_VEHICLE_SEATS_FREE: return Veh(a, 0)?.FreeSeats().Any() == true;
                case Hash.HAS_ENTITY_CLEAR_LOS_TO_ENTITY_IN_FRONT:
                {
                    Entity from = Ent(a, 0), to = Ent(a, 1);
                    if (from == null || to == null) return false;
                    Vector3 d = to.Position - from.Position;
                    // Line of sight here is only distance and direction: the target must be within
                    // 100 m and in the half-plane ahead of from's heading, with no test for walls
                    // or terrain as the game makes.
                    return d.Length() <= 100f && (d.X * from.ForwardVector.X + d.Y * from.ForwardVector.Y) >= 0f;
                }
                case Hash.ARE_PLAYER_STARS_GREYED_OUT: return StarsGreyedOut();
                case Hash.ARE_PLAYER_FLASHING_STARS_ABOUT_TO_DROP: return StarsGreyedOut() && Game.GameTime - Game.Player.Wanted.changedAt > 20000;
                case Hash.CREATE_GROUP:
                {
                    var g = new PedGroup(World.NewHandle());
                    World.groups.Add(g);
                    return g.Handle;
                }
                case Hash.SET_PED_AS_GROUP_MEMBER: Group(a, 1)?.Add(Ped(a, 0), false); return null;
                case Hash.SET_PED_AS_GROUP_LEADER: Group(a, 1)?.Add(Ped(a, 0), true); return null;
                case Hash.SET_PED_AS_COP:
                    if (Ped(a, 0) is Ped cop) { cop.isCop = Bool(a, 1); if (cop.isCop) cop.RelationshipGroup = new RelationshipGroup(Game.GenerateHash("COP")); }
                    return null;
                case Hash.CLEAR_PED_TASKS: Ped(a, 0)?.Task.ClearAll(); return null;
                case Hash.CLEAR_PED_SECONDARY_TASK: Ped(a, 0)?.Task.ClearSecondary(); return null;
                case Hash.TASK_VEHICLE_FOLLOW:
                {
                    Entity target = Ent(a, 2);
                    Ped(a, 0)?.Task.Set("VehicleFollow", target, target?.Position ?? Vector3.Zero, a.Length > 3 ? Flt(a, 3) : 10f);
                    return null;
                }
                case Hash.ATTACH_ENTITY_TO_ENTITY: if (Ent(a, 0) is Entity att) att.attachedTo = Ent(a, 1); return null;
                case Hash.SET_VEHICLE_ENGINE_HEALTH: if (Veh(a, 0) is Vehicle ev) ev.engineHealth = Flt(a, 1); return null;
                default: return null;
            }
        }

        /// <summary>Stars are grey while the player is wanted but no living cop is within 200 m.</summary>
        static bool StarsGreyedOut()
        {
            Ped me = Game.Player.Character;
            return Game.Player.WantedLevel > 0 && !World.entities.OfType<Ped>().Any(p => p.isCop && p.IsAlive && p.Position.DistanceTo(me.Position) <= 200f);
        }

        static object Arg(InputArgument[] a, int i) => i < a.Length ? a[i]?.Value : null;

        static Entity Ent(InputArgument[] a, int i)
        {
            object v = Arg(a, i);
            if (v is Entity e) return e;
            if (v is Player p) return p.Character;
            return v is int h ? World.entities.FirstOrDefault(x => x.Handle == h) : null;
        }

        static Ped Ped(InputArgument[] a, int i) => Ent(a, i) as Ped;

        static Vehicle Veh(InputArgument[] a, int i) => Ent(a, i) as Vehicle;

        static PedGroup Group(InputArgument[] a, int i) => World.groups.FirstOrDefault(g => g.Handle == Int(a, i) && g.Exists());

        static string Str(InputArgument[] a, int i) => Arg(a, i) as string;

        static int Int(InputArgument[] a, int i)
        {
            object v = Arg(a, i);
            if (v is Entity e) return e.Handle;
            return v is IConvertible c ? unchecked((int)c.ToInt64(null)) : 0;
        }

        static float Flt(InputArgument[] a, int i) => Arg(a, i) is object v ? Convert.ToSingle(v) : 0f;

        static bool Bool(InputArgument[] a, int i) => Arg(a, i) is object v && Convert.ToBoolean(v);
    }
}
