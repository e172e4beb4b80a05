// Stand-in for ScriptHookVDotNet 3 (GTA.WeaponCollection, Weapon, WeaponComponent, WeaponAsset): the
// weapons a ped was given, the equipped one with the prop held for it, and each weapon's components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GTA
{
    public sealed class WeaponCollection
    {
        readonly Ped owner;
        readonly Dictionary<WeaponHash, Weapon> weapons = new Dictionary<WeaponHash, Weapon>();
        Prop weaponObject;

        internal WeaponCollection(Ped owner)
        {
            this.owner = owner;
            Current = new Weapon(WeaponHash.Unarmed);
        }

        public Weapon Current { get; private set; }

        /// <summary>The prop of the equipped weapon, held in the ped's hand; null when unarmed.</summary>
        public Prop CurrentWeaponObject
        {
            get
            {
                if (Current.Hash == WeaponHash.Unarmed || owner.IsDead) return null;
                Model model = new Model("w_" + Current.Hash.ToString().ToLowerInvariant());
                if (weaponObject == null || !weaponObject.Exists() || weaponObject.Model != model)
                {
                    weaponObject?.Delete();
                    weaponObject = World.CreateProp(model, owner.Position, false, false);
                    weaponObject.attachedTo = owner;
                }
                return weaponObject;
            }
        }

        public Weapon Give(WeaponHash hash, int ammo, bool equip, bool loaded)
        {
            if (!weapons.TryGetValue(hash, out Weapon w)) weapons[hash] = w = new Weapon(hash);
            if (equip) Current = w;
            return w;
        }
    }

    public sealed class Weapon
    {
        internal Weapon(WeaponHash hash)
        {
            Hash = hash;
            Components = new WeaponComponentCollection();
        }

        public WeaponHash Hash { get; }
        public WeaponComponentCollection Components { get; }
    }

    /// <summary>Every WeaponComponentHash member fits every weapon here; each keeps its own Active flag.</summary>
    public sealed class WeaponComponentCollection : IEnumerable<WeaponComponent>
    {
        readonly List<WeaponComponent> items = Enum.GetValues(typeof(WeaponComponentHash)).Cast<WeaponComponentHash>()
            .Select(h => new WeaponComponent(h)).ToList();

        public IEnumerator<WeaponComponent> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class WeaponComponent
    {
        internal WeaponComponent(WeaponComponentHash hash) { ComponentHash = hash; }

        public WeaponComponentHash ComponentHash { get; }
        public bool Active { get; set; }
    }

    public struct WeaponAsset
    {
        public WeaponAsset(WeaponHash hash) { Hash = (int)hash; }

        public int Hash { get; }
    }
}
