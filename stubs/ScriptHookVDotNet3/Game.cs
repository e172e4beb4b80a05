// Stand-in for ScriptHookVDotNet 3 (GTA.Game, Player, Wanted): the game clock, the keyboard as scheduled
// by the host, label text and name hashes, and the player with money, wanted level and aim.
using System.Linq;
using System.Windows.Forms;
using GTA.Math;

namespace GTA
{
    public static class Game
    {
        public static int GameTime => HostRuntime.GameTime;

        public static Player Player => HostRuntime.Player;

        /// <summary>True while a key press scheduled with HostRuntime.ScheduleKey is held at the current game time.</summary>
        public static bool IsKeyPressed(Keys key) => HostRuntime.IsKeyHeld(key);

        /// <summary>Text of a label: a known model's display name in title case, otherwise "NULL" as in the game.</summary>
        public static string GetLocalizedString(string label)
        {
            string n = new Model(GenerateHash(label)).Name;
            return string.IsNullOrEmpty(n) ? "NULL" : char.ToUpperInvariant(n[0]) + n.Substring(1);
        }

        /// <summary>Jenkins one-at-a-time hash of the lower-cased text (what GET_HASH_KEY computes).</summary>
        public static int GenerateHash(string text)
        {
            uint h = 0;
            foreach (char c in (text ?? "").ToLowerInvariant())
            {
                h += (byte)c;
                h += h << 10;
                h ^= h >> 6;
            }
            h += h << 3;
            h ^= h >> 11;
            h += h << 15;
            return unchecked((int)h);
        }
    }

    public sealed class Player
    {
        internal Player(Ped character)
        {
            Character = character;
            Wanted = new Wanted();
        }

        public Ped Character { get; }
        public int Money { get; set; }
        public Wanted Wanted { get; }

        public int WantedLevel
        {
            get => Wanted.WantedLevel;
            set { Wanted.SetWantedLevel(value, false); Wanted.ApplyWantedLevelChangeNow(false); }
        }

        /// <summary>Aiming while the right mouse button is held (see HostRuntime.ScheduleKey) with a weapon out.</summary>
        public bool IsAiming => Character.IsAlive && Game.IsKeyPressed(Keys.RButton) && Character.Weapons.Current.Hash != WeaponHash.Unarmed;

        /// <summary>While aiming: the nearest living ped within 50 m roughly straight ahead of the player.</summary>
        public Entity TargetedEntity
        {
            get
            {
                if (!IsAiming) return null;
                Vector3 me = Character.Position, f = Character.ForwardVector;
                return World.entities.OfType<Ped>().Where(p => p != Character && p.IsAlive && p.Position.DistanceTo(me) <= 50f)
                    .Where(p => { Vector3 d = (p.Position - me).Normalized; return d.X * f.X + d.Y * f.Y > 0.95f; })
                    .OrderBy(p => p.Position.DistanceTo(me)).FirstOrDefault();
            }
        }
    }

    public sealed class Wanted
    {
        int pending;
        internal int changedAt;

        public int WantedLevel { get; private set; }

        public void SetWantedLevel(int level, bool delayed) => pending = level;

        public void ApplyWantedLevelChangeNow(bool delayed)
        {
            if (pending != WantedLevel) changedAt = Game.GameTime;
            WantedLevel = pending;
        }
    }
}
