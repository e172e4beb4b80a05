// Stand-in for ScriptHookVDotNet 3 (GTA.Entity, Prop, Ped, Vehicle, Blip, PedGroup, PedBone, Camera,
// RelationshipGroup): plain objects living in the in-memory World. What they report comes from their own
// fields or is worked out from them (position, seats, task, stun time, damage taken). The world has no fire,
// flipping, falling, parachutes, cover, jacking, submarines or collisions, so IsOnFire, IsUpsideDown,
// IsFalling, IsInParachuteFreeFall, IsInCover, IsAimingFromCover, IsBeingJacked and IsInSub answer false,
// and SetNoCollision does nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using GTA.Math;

namespace GTA
{
    /// <summary>
    /// Entities, blips and groups live in World's shared lists. Exists reads a flag or list
    /// membership, and Delete first frees seats, group places and attached blips. Ped traits such
    /// as stun, gender and relationship group come from stored fields and the model name instead of
    /// the game.
    /// </summary>
    public abstract class Entity
    {
        Vector3 position;
        internal bool deleted;
        internal Entity attachedTo;
        internal readonly HashSet<int> damagedBy = new HashSet<int>();

        internal Entity(int handle, Model model, Vector3 position, float heading)
        {
            Handle = handle;
            Model = model;
            this.position = position;
            Heading = heading;
            Health = MaxHealth = 1000;
        }

        public int Handle { get; }
        public Model Model { get; }
        public float Heading { get; set; }
        public int Health { get; set; }
        public int MaxHealth { get; set; }
        public bool IsPersistent { get; set; }

        /// <summary>Peds in a vehicle and attached entities report the position of what holds them.</summary>
        public Vector3 Position
        {
            get => attachedTo != null ? attachedTo.Position : this is Ped p && p.CurrentVehicle != null ? p.CurrentVehicle.Position : position;
            set => position = value;
        }

        public Vector3 ForwardVector
        {
            // Built from heading alone, so Z is always 0 and pitch is ignored, unlike the game's
            // vector: heading 0 gives (0, 1, 0) and heading 90 gives (-1, 0, 0).
            get { double h = Heading * System.Math.PI / 180; return new Vector3(-(float)System.Math.Sin(h), (float)System.Math.Cos(h), 0f); }
        }

        public bool IsDead => Health <= 0;
        public bool IsAlive => !IsDead;
        public bool IsOnFire => false;
        public bool IsUpsideDown => false;

        /// <summary>Occluded when more than 150 m from the player's ped.</summary>
        public bool IsOccluded => Position.DistanceTo(Game.Player.Character.Position) > 150f;

        public Blip AttachedBlip => World.blips.FirstOrDefault(b => b.Entity == this);
        public Blip[] AttachedBlips => World.blips.Where(b => b.Entity == this).ToArray();

        public bool Exists() => !deleted;

        public virtual void Delete()
        {
            if (deleted) return;
            deleted = true;
            World.entities.Remove(this);
            foreach (Blip b in AttachedBlips) b.Delete();
        }

        /// <summary>
        /// Only clears IsPersistent; nothing here removes the entity afterwards, whereas the game
        /// may clean such an entity up.
        /// </summary>
        public void MarkAsNoLongerNeeded() => IsPersistent = false;

        public Blip AddBlip() => World.AddBlip(this, Position);

        public bool IsAttachedTo(Entity entity) => attachedTo == entity;

        /// <summary>No-op: the world has no collisions, so there is nothing to switch off.</summary>
        public void SetNoCollision(Entity other, bool on) { }

        public void Detach() => attachedTo = null;

        public bool HasBeenDamagedBy(Entity entity) => entity != null && damagedBy.Contains(entity.Handle);

        public bool IsTouching(Entity entity)
        {
            Model.GetDimensions(out _, out Vector3 a);
            entity.Model.GetDimensions(out _, out Vector3 b);
            // Nearness, not contact as in the game: the larger horizontal half-extents of both
            // models are summed, so two peds (0.4 each) touch within 0.8 m, and a ped and a car
            // (0.4 + 2.5) touch within 2.9 m.
            return entity != this && Position.DistanceTo(entity.Position) <= System.Math.Max(a.X, a.Y) + System.Math.Max(b.X, b.Y);
        }

        internal void Damage(int amount, Entity by)
        {
            if (by != null) damagedBy.Add(by.Handle);
            if (this is Ped p && p.Armor > 0) { int soaked = System.Math.Min(p.Armor, amount); p.Armor -= soaked; amount -= soaked; }
            Health = System.Math.Max(0, Health - amount);
        }
    }

    public sealed class Prop : Entity
    {
        internal Prop(int handle, Model model, Vector3 position) : base(handle, model, position, 0f) { }
    }

    public sealed class Ped : Entity
    {
        internal Ped(int handle, Model model, Vector3 position, float heading) : base(handle, model, position, heading)
        {
            Health = MaxHealth = 200;
            Task = new TaskInvoker(this);
            Weapons = new WeaponCollection(this);
            Bones = new PedBoneCollection(this);
            Accuracy = 50;
            isCop = copModels.Contains(model.Name);
            // Cop status and relationship group follow the model name: the six listed models get
            // COP, and every other ped, female ones too, gets CIVMALE.
            RelationshipGroup = new RelationshipGroup(Game.GenerateHash(isCop ? "COP" : "CIVMALE"));
        }

        static readonly string[] copModels = { "s_m_y_cop_01", "s_f_y_cop_01", "s_m_y_sheriff_01", "s_f_y_sheriff_01", "s_m_y_hwaycop_01", "s_m_y_swat_01" };

        internal int stunnedUntil = -1;
        internal bool isCop;

        public TaskInvoker Task { get; }
        public WeaponCollection Weapons { get; }
        public PedBoneCollection Bones { get; }
        public int Armor { get; set; }
        public int Accuracy { get; set; }
        public Vehicle CurrentVehicle { get; internal set; }
        public RelationshipGroup RelationshipGroup { get; set; }
        public bool BlockPermanentEvents { get; set; }
        public FiringPattern FiringPattern { get; set; }
        public VehicleDrivingFlags VehicleDrivingFlags { get; set; }
        public bool KeepTaskWhenMarkedAsNoLongerNeeded { get; set; }
        public bool CanSufferCriticalHits { get; set; } = true;

        public PedGroup PedGroup => World.groups.FirstOrDefault(g => g.Exists() && g.Contains(this));

        public Gender Gender
        {
            get
            {
                string n = Model.Name ?? "";
                // Decided from the name, not from the ped: names containing _f_ or starting with
                // mp_f are female, and all others, an unregistered model included, are male.
                return n.Length > 2 && n.Contains("_f_") || n.StartsWith("mp_f") ? Gender.Female : Gender.Male;
            }
        }

        public bool IsHuman => Model.IsPed;
        public bool IsBeingStunned => IsAlive && stunnedUntil > Game.GameTime;
        public bool IsRagdoll => IsBeingStunned;
        public bool IsGettingUp => IsAlive && !IsBeingStunned && stunnedUntil > 0 && Game.GameTime - stunnedUntil < 1000;
        public bool IsFalling => false;
        public bool IsInParachuteFreeFall => false;
        public bool IsInCover => false;
        public bool IsAimingFromCover => false;
        public bool IsBeingJacked => false;
        public bool IsInjured => IsDead;
        public bool IsOnFoot => CurrentVehicle == null;
        public bool IsInTrain => CurrentVehicle?.Model.IsTrain == true;
        public bool IsInHeli => CurrentVehicle?.Model.IsHelicopter == true;
        public bool IsInPlane => CurrentVehicle?.Model.IsPlane == true;
        public bool IsInBoat => CurrentVehicle?.Model.IsBoat == true;
        public bool IsInSub => false;
        public bool IsInPoliceVehicle => CurrentVehicle?.Model.IsPoliceVehicle == true;
        public bool IsFleeing => IsAlive && Task.Current == "FleeFrom";
        public bool IsInCombat => IsAlive && Task.Current == "Combat";
        public bool IsInMeleeCombat => IsInCombat && Task.Target != null && Position.DistanceTo(Task.Target.Position) < 2f;
        public bool IsRunning => IsAlive && IsOnFoot && Task.Speed >= 3f;
        public bool IsWalking => IsAlive && IsOnFoot && Task.Speed > 0f && Task.Speed < 3f;

        public void SetIntoVehicle(Vehicle vehicle, VehicleSeat seat)
        {
            CurrentVehicle?.seats.Remove(CurrentVehicle.SeatOf(this));
            CurrentVehicle = null;
            if (vehicle == null || !vehicle.Exists()) return;
            if (!vehicle.HasSeat(seat)) return;
            if (vehicle.seats.TryGetValue(seat, out Ped old)) old.CurrentVehicle = null;
            vehicle.seats[seat] = this;
            CurrentVehicle = vehicle;
        }

        internal void LeaveVehicle()
        {
            Vehicle v = CurrentVehicle;
            if (v == null) return;
            SetIntoVehicle(null, VehicleSeat.None);
            Position = v.Position + new Vector3(2f, 0f, 0f);
        }

        public override void Delete()
        {
            if (deleted) return;
            LeaveVehicle();
            foreach (PedGroup g in World.groups) g.Remove(this);
            base.Delete();
        }
    }

    public sealed class Vehicle : Entity
    {
        internal readonly Dictionary<VehicleSeat, Ped> seats = new Dictionary<VehicleSeat, Ped>();
        internal float engineHealth = 1000f;

        internal Vehicle(int handle, Model model, Vector3 position, float heading) : base(handle, model, position, heading)
        {
            Mods = new VehicleModCollection();
        }

        public VehicleModCollection Mods { get; }
        /// <summary>
        /// The registered model name upper-cased, not the game's display label.
        /// </summary>
        public string DisplayName => (Model.Name ?? "CARNOTFOUND").ToUpperInvariant();
        public bool IsDriveable => IsAlive && engineHealth > 0f;
        public Ped Driver => seats.TryGetValue(VehicleSeat.Driver, out Ped p) ? p : null;
        public Ped[] Occupants => seats.OrderBy(s => s.Key).Select(s => s.Value).ToArray();

        /// <summary>Seat count by class: bikes and planes have two, everything else four.</summary>
        internal int SeatCount => Model.IsBike || Model.IsPlane ? 2 : 4;
        internal bool HasSeat(VehicleSeat seat) => seat >= VehicleSeat.Driver && (int)seat < SeatCount - 1;
        internal IEnumerable<VehicleSeat> FreeSeats() => Enumerable.Range(-1, SeatCount).Select(i => (VehicleSeat)i).Where(IsSeatFree);
        internal VehicleSeat SeatOf(Ped ped) => seats.FirstOrDefault(s => s.Value == ped).Key;

        public bool IsSeatFree(VehicleSeat seat) => HasSeat(seat) && !seats.ContainsKey(seat);

        public Ped CreatePedOnSeat(VehicleSeat seat, Model model)
        {
            if (!IsSeatFree(seat)) return null;
            Ped p = World.CreatePed(model, Position);
            p?.SetIntoVehicle(this, seat);
            return p;
        }

        public override void Delete()
        {
            if (deleted) return;
            foreach (Ped p in Occupants) p.LeaveVehicle();
            base.Delete();
        }
    }

    public sealed class VehicleModCollection
    {
        public VehicleColor PrimaryColor { get; set; }
    }

    public sealed class PedBone
    {
        internal PedBone(Ped ped, int index) { this.ped = ped; Index = index; }

        readonly Ped ped;

        public int Index { get; }

        /// <summary>The head sits 0.6 m above the ped's origin, a hand 0.3 m to its side, other bones at the origin.</summary>
        public Vector3 Position
        {
            get
            {
                if (Index == (int)Bone.SkelHead) return ped.Position + new Vector3(0f, 0f, 0.6f);
                if (Index == (int)Bone.IK_R_Hand) return ped.Position + new Vector3(0.3f, 0f, 0f);
                return ped.Position;
            }
        }
    }

    public sealed class PedBoneCollection
    {
        readonly Ped ped;

        internal PedBoneCollection(Ped ped) { this.ped = ped; }

        public PedBone this[int index] => new PedBone(ped, index);
        public PedBone this[Bone bone] => new PedBone(ped, (int)bone);
        public PedBone this[string name] => new PedBone(ped, Game.GenerateHash(name) & 0xFFFF);
    }

    public sealed class Blip
    {
        internal Blip(int handle, Entity entity, Vector3 position)
        {
            Handle = handle;
            Entity = entity;
            this.position = position;
            Sprite = BlipSprite.Standard;
        }

        Vector3 position;

        public int Handle { get; }
        public Entity Entity { get; }
        public Vector3 Position { get => Entity?.Position ?? position; set => position = value; }
        public BlipSprite Sprite { get; set; }
        public BlipColor Color { get; set; }
        public string Name { get; set; }
        public bool ShowRoute { get; set; }
        public bool IsFriendly { get; set; }

        public bool Exists() => World.blips.Contains(this);

        public void Delete() => World.blips.Remove(this);
    }

    public sealed class PedGroup
    {
        readonly List<Ped> members = new List<Ped>();
        internal PedGroup(int handle) { Handle = handle; }

        public int Handle { get; }
        public Ped Leader { get; private set; }
        public Formation Formation { get; set; }

        /// <summary>The leader counts as a member, as after SET_PED_AS_GROUP_LEADER in the game.</summary>
        public bool Contains(Ped ped) => ped != null && (Leader == ped || members.Contains(ped));

        public bool Exists() => World.groups.Contains(this);

        public void Add(Ped ped, bool leader)
        {
            foreach (PedGroup g in World.groups) if (g != this) g.Remove(ped);
            if (leader) { Leader = ped; members.Remove(ped); }
            else if (!members.Contains(ped) && Leader != ped) members.Add(ped);
        }

        public void Remove(Ped ped)
        {
            members.Remove(ped);
            if (Leader == ped) Leader = null;
        }
    }

    public sealed class Camera
    {
        internal Camera() { }
    }

    public struct RelationshipGroup
    {
        public RelationshipGroup(int hash) { Hash = hash; }

        public int Hash { get; }
    }
}
