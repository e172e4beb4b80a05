// Stand-in for ScriptHookVDotNet 3 (GTA.Model): a model hash with its name kept in a registry, so the
// class (ped, car, bike, helicopter, boat, plane, train, prop), and with it the size, can be decided from
// a small name table.
using System;
using System.Collections.Generic;
using System.Linq;
using GTA.Math;

namespace GTA
{
    /// <summary>
    /// Only the string constructor fills the static name registry, so a model built from a bare
    /// hash has no name and no kind, and counts as invalid.
    /// </summary>
    public struct Model : IEquatable<Model>
    {
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        static readonly string[] pedPrefixes = { "a_", "s_", "g_", "u_", "cs_", "csb_", "ig_", "mp_", "hc_", "player_" };
        static readonly string[] helis = { "buzzard", "buzzard2", "maverick", "polmav", "frogger", "frogger2", "annihilator", "valkyrie", "savage", "swift", "supervolito", "supervolito2", "volatus", "cargobob", "akula", "hunter", "havok", "seasparrow" };
        static readonly string[] boats = { "dinghy", "jetmax", "seashark", "predator", "speeder", "marquis", "squalo", "suntrap", "toro", "tropic", "tug" };
        static readonly string[] planes = { "lazer", "luxor", "shamal", "cuban800", "duster", "besra", "titan", "velum", "mammatus", "hydra", "vestra", "miljet", "dodo" };
        static readonly string[] trains = { "freight", "metrotrain", "freightcar" };
        static readonly string[] police = { "police", "police2", "police3", "police4", "policet", "policeb", "sheriff", "sheriff2", "fbi", "fbi2", "pranger", "riot", "polmav" };
        static readonly string[] bikes = { "nemesis", "bati", "akuma", "sanchez", "pcj", "hakuchou", "double", "daemon", "hexer", "ruffian" };

        public Model(int hash) { Hash = hash; }

        public Model(string name)
        {
            Hash = Game.GenerateHash(name);
            if (!string.IsNullOrEmpty(name)) names[Hash] = name.ToLowerInvariant();
        }

        public int Hash { get; }

        public static implicit operator Model(string name) => new Model(name);

        internal string Name => names.TryGetValue(Hash, out var n) ? n : null;

        /// <summary>"ped", "prop", "heli", "boat", "plane", "train", "bike", "car", or null for an unknown hash.</summary>
        internal string Kind
        {
            get
            {
                string n = Name;
                if (n == null) return null;
                if (pedPrefixes.Any(p => n.StartsWith(p))) return "ped";
                if (n.StartsWith("prop_") || n.StartsWith("w_")) return "prop";
                if (helis.Contains(n)) return "heli";
                if (boats.Contains(n)) return "boat";
                if (planes.Contains(n)) return "plane";
                if (trains.Contains(n)) return "train";
                return bikes.Contains(n) ? "bike" : "car";
            }
        }

        internal bool IsValid => Kind != null;
        public bool IsLoaded => IsValid;
        internal bool IsPed => Kind == "ped";
        internal bool IsProp => Kind == "prop";
        internal bool IsVehicle => IsValid && !IsPed && !IsProp;
        public bool IsHelicopter => Kind == "heli";
        public bool IsBoat => Kind == "boat";
        public bool IsPlane => Kind == "plane";
        public bool IsTrain => Kind == "train";
        internal bool IsBike => Kind == "bike";
        internal bool IsPoliceVehicle => police.Contains(Name);

        /// <summary>
        /// Answers at once from the name table, ignoring the timeout and loading nothing.
        /// </summary>
        public bool Request(int timeout) => IsValid;

        public void MarkAsNoLongerNeeded() { }

        public void GetDimensions(out Vector3 min, out Vector3 max)
        {
            // Fixed half-sizes per class rather than the model's real bounds: a car gives min (-1,
            // -2.5, -0.8) and max (1, 2.5, 0.8), and an unknown model gives zero for both.
            Vector3 half;
            switch (Kind)
            {
                case "ped": half = new Vector3(0.4f, 0.3f, 1f); break;
                case "prop": half = new Vector3(0.1f, 0.1f, 0.1f); break;
                case "bike": half = new Vector3(0.4f, 1.1f, 0.7f); break;
                case "heli": half = new Vector3(2f, 7f, 2f); break;
                case "plane": half = new Vector3(8f, 9f, 3f); break;
                case "boat": half = new Vector3(1.5f, 5f, 1.5f); break;
                case "train": half = new Vector3(1.5f, 10f, 2.5f); break;
                case "car": half = new Vector3(1f, 2.5f, 0.8f); break;
                default: half = Vector3.Zero; break;
            }
            min = -half;
            max = half;
        }

        public static bool operator ==(Model a, Model b) => a.Hash == b.Hash;
        public static bool operator !=(Model a, Model b) => a.Hash != b.Hash;
        public bool Equals(Model other) => Hash == other.Hash;
        public override bool Equals(object obj) => obj is Model m && Equals(m);
        public override int GetHashCode() => Hash;
        public override string ToString() => Name ?? "0x" + Hash.ToString("X8");
    }
}
