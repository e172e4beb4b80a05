// Stand-in for iFruitAddon2: a phone holding contacts. The host dials a contact by name with
// CustomiFruit.Dial(name); the next Update() of the phone listing that contact, once DialTimeout ms of
// game time have passed, raises the contact's Answered event. The phone stays open from the dial until
// Close.
using System;
using System.Collections.Generic;
using System.Linq;
using GTA;

namespace iFruitAddon2
{
    public delegate void ContactAnsweredEvent(iFruitContact contact);

    public enum ContactIcon { Skull = 1 }

    public class iFruitContactCollection : List<iFruitContact> { }

    public class iFruitContact
    {
        internal int dialedAt = -1;

        public iFruitContact(string name) { Name = name; }

        public event ContactAnsweredEvent Answered;

        public string Name { get; set; }
        public int DialTimeout { get; set; }
        public bool Active { get; set; } = true;
        public ContactIcon Icon { get; set; }

        internal void Update()
        {
            if (dialedAt < 0 || Game.GameTime < dialedAt + DialTimeout) return;
            dialedAt = -1;
            Console.WriteLine($"[phone] {Name} answers");
            Answered?.Invoke(this);
        }
    }

    public class CustomiFruit
    {
        static readonly List<CustomiFruit> phones = new List<CustomiFruit>();

        static CustomiFruit() { HostRuntime.Resetting += () => phones.Clear(); }

        public CustomiFruit()
        {
            Contacts = new iFruitContactCollection();
            phones.Add(this);
        }

        public iFruitContactCollection Contacts { get; set; }

        /// <summary>Stub only: true while the phone is open (from a dial until Close); the player has the phone out while one is open.</summary>
        public bool IsOpen { get; private set; }

        public void Update()
        {
            foreach (iFruitContact c in Contacts.ToList()) c.Update();
        }

        public void Close(int delay = 0)
        {
            IsOpen = false;
            HostRuntime.PhoneOut = phones.Any(p => p.IsOpen);
        }

        /// <summary>Stub only: dial a contact by name (case-insensitive) on every phone that lists it as active.</summary>
        public static bool Dial(string name)
        {
            var hits = phones.SelectMany(p => p.Contacts.Where(c => c.Active && string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)).Select(c => (p, c))).ToList();
            if (hits.Count == 0)
            {
                Console.WriteLine($"[phone] dialing {name}: nobody answers");
                return false;
            }
            Console.WriteLine($"[phone] dialing {name}");
            foreach (var (p, c) in hits)
            {
                p.IsOpen = true;
                HostRuntime.PhoneOut = true;
                c.dialedAt = Game.GameTime;
            }
            return true;
        }
    }
}
